// Battle 
using System;
using System.Windows.Forms;
using System.Drawing;



namespace battle {
	public class classBattle {
		// =============================================================================== //
		//
		//	enums, classes for holding stuff, serializable because save and load...
		//
		// =============================================================================== //
		[Serializable]
		public class classMaxMin {
			public double Max;
			public double Min;
		} // end of public class classMaxMin

		public enum enuTerrainImageSetting
		{
			normal,
			shaded,
			blackened
		}

		public enum enuTerrainTypes {
			grass,
			forest,
			road,
			water,
			mountain,
			castle,

			/// <summary>
			/// This entry counts the terrain types and is not a real terrain. It must stay last.
			/// </summary>
			_numTerrainTypes
		} // end of enum enuTerrainTypes

		public enum enuEvenOdd
		{
			even,
			odd
		}

		public enum enuUnitColors
		{
			red,
			blue,

			_numUnitColors
		} // end of enum enuUnitColors

		public enum enuColorControlledBy
		{
			player,
			computer
		} // end of enum enuColorControlledBy

		public enum enuInitialUnitLocDirIndices
		{
			Red_N,
			Red_NE,
			Red_E,
			Red_SE,
			Red_S,
			Red_SW,
			Red_W,
			Red_NW,

			/// <summary>
			/// This entry is the count of Red directions, and it sits before Blue, so Blue's value
			/// equals that count plus one.
			/// </summary>
			_num_RedInitialLocIndices,

			Blue
		}

		[Serializable]
		public class Point_Array {
			public Point[] pt;
		}
		[Serializable]
		public class classRedLaunchLocations {
			public Point_Array[] dir;
		}

		/// <summary>
		/// There are six hex directions with no E or W. turnLeft and turnRight rely on the values 0
		/// to 5 being in clockwise order.
		/// </summary>
		public enum enuDirections
		{
			N_,    // 0
			NE,    // 1
			SE,    // 2
			S_,    // 3
			SW,    // 4
			NW,    // 5
			_num_directions
		} // end of enum enuDirections

		public enum enuUnitMoveMapElement {
			move,
			no_move,
			target
		} //  end of enum enuUnitMoveMapElement

		public enum enuUnitTypes {
			cavalry = 0, 
			infantry = 1,
			artillery = 2,

			/// <summary>
			/// This is the count and the "not found" result of getTypeFromString. It must stay
			/// last.
			/// </summary>
			_num_UnitTypes = 3
		} // end of enum enuUnitTypes

		public enum enuAttackTypes
		{
			normal,
			charge,
			barrage,

			_numAttackTypes
		} //  end of enum enuAttackTypes

		public enum enuUnitRanks
		{ 
			lieutenant = 0,
			captain,
			major,
			colonel,
			general,
			field_marshall,
			/// <summary>
			/// This is the count and the "not found" result of getRankFromString. The ranks run
			/// from lowest to highest.
			/// </summary>
			_numUnitRanks
		} // end of enum enuUnitRanks

		// --------------------------------------------
		// classTerrain
		// --------------------------------------------
		[Serializable]
		public class classTerrain {
			public enuTerrainTypes type;
			public classBattleUnit unit;
		} // end of public class classTerrain

		[Serializable]
		public class classBattleFieldFileInfo
		{
			public Size mapsize;
		} // end of public class classBattleFieldFileInfo
		
		// =============================================================================== //
		//
		//	main program functions
		//
		// =============================================================================== //
		public const int intMaxInvasionForce = 10;

		public Form mainForm;

		public classBattle(Form mainForm_local) {
			this.mainForm = mainForm_local;
		} // end of constructor public classBattle()

		/// <summary>
		/// Passes the unit by reference so that enQUnit can replace the caller's reference.
		/// </summary>
		public void enQUnitToBattleField(ref classBattleField battlefield, ref classBattleUnit unit ) {
			battlefield.enQUnit(ref unit);
		} // end of public void enQUnitToBattleField(classBattleUnit unit)

		// this is for the battlefield interface. Houston, if we need to rebuild our combo box of current maps...
		public void testNeedToRebuildCmbLB_Maps()
		{
			return;
		} // end of public void testNeedToRebuildCmbLB_Maps()

		public classBattleField getBattleField() {
			return new classBattleField(this, mainForm) ;
		} // end of public classBattleField getBattleField()

		public Point getPos(int intX, int intY) {
			Point pt = new Point();pt.X = intX; pt.Y = intY; 
			return pt;
		} // end of public Point getPos(int intX, int intY)

		public enuDirections turnLeft(enuDirections dir) {
			// Adding 6 before the modulo keeps the value non-negative, so turning left from N_ (0)
			// gives (0 - 1 + 6) % 6 = 5, which is NW. The constant 6 must match _num_directions.
			return (enuDirections)(((int)dir - 1 + 6) % 6);
		} // end of public enuDirections turnLeft(enuDirections dir)

		public enuDirections turnRight(enuDirections dir) {
			// Wraps at 6, so turning right from NW (5) gives (5 + 1) % 6 = 0, which is N_. The
			// directions run clockwise in enum order and skip east and west.
			return (enuDirections)(((int)dir + 1) % 6);
		} // end of public enuDirections turnRight(enuDirections dir)
		
		public Image getTerrainImage(enuTerrainTypes terrainType)
		{
			return getTerrainImage(terrainType, enuTerrainImageSetting.normal);
		} // end of public Image getTerrainImage(enuTerrainTypes terrainType)

		public Image getTerrainImage(enuTerrainTypes terrainType, enuTerrainImageSetting setting)
		{
			switch (setting) {
				case enuTerrainImageSetting.normal:
					switch (terrainType)
					{
						case enuTerrainTypes.grass: return Battlefield_Simulator_2019.Resources.terrain_grass;
						case enuTerrainTypes.forest: return Battlefield_Simulator_2019.Resources.terrain_forest;
						case enuTerrainTypes.road: return Battlefield_Simulator_2019.Resources.terrain_road;
						case enuTerrainTypes.water:	return  Battlefield_Simulator_2019.Resources.terrain_water;
						case enuTerrainTypes.mountain: return Battlefield_Simulator_2019.Resources.terrain_mountain;
						case enuTerrainTypes.castle: return Battlefield_Simulator_2019.Resources.terrain_castle;
					}
					break;
				// The blackened setting maps to the images with the "_target" suffix.
				case enuTerrainImageSetting.blackened:
					switch (terrainType)
					{
						case enuTerrainTypes.grass: return Battlefield_Simulator_2019.Resources.terrain_grass_target;
						case enuTerrainTypes.forest: return Battlefield_Simulator_2019.Resources.terrain_forest_target;
						case enuTerrainTypes.road: return Battlefield_Simulator_2019.Resources.terrain_road_target;
						case enuTerrainTypes.water: return Battlefield_Simulator_2019.Resources.terrain_water_target;
						case enuTerrainTypes.mountain: return Battlefield_Simulator_2019.Resources.terrain_mountain_target;
						case enuTerrainTypes.castle: return Battlefield_Simulator_2019.Resources.terrain_castle_target;
					}
					break;
				case enuTerrainImageSetting.shaded:
					switch (terrainType)
					{
						case enuTerrainTypes.grass: return Battlefield_Simulator_2019.Resources.terrain_grass_shaded;
						case enuTerrainTypes.forest: return Battlefield_Simulator_2019.Resources.terrain_forest_shaded;
						case enuTerrainTypes.road: return Battlefield_Simulator_2019.Resources.terrain_road_shaded;
						case enuTerrainTypes.water: return Battlefield_Simulator_2019.Resources.terrain_water_shaded;
						case enuTerrainTypes.mountain: return Battlefield_Simulator_2019.Resources.terrain_mountain_shaded;
						case enuTerrainTypes.castle: return Battlefield_Simulator_2019.Resources.terrain_castle_shaded;
					}
					break;

			}
			// This is the fallback when the setting or terrain matches no case, such as
			// _numTerrainTypes. Callers always get an image and never null.
			return Battlefield_Simulator_2019.Resources.terrain_grass;
		} // end of public Image getTerrainImage(enuTerrainTypes terrainType, enuTerrainImageSetting setting)

		public classBattleUnit getUnit(enuUnitTypes typeUnit,  enuUnitColors color, enuUnitRanks rank ) {
			classBattleUnit unit = new classBattleUnit(typeUnit, color, rank); 

			return unit;
		} // end of public classBattleUnit getUnit(enuUnitTypes typeUnit,  enuUnitColors color, enuUnitRanks rank)
		
		/// <summary>
		/// Shifts the angle by whole turns into the range 0 to 2π, with both ends kept. For
		/// example, -π/2 becomes 3π/2. The angle is changed in place and also returned.
		/// </summary>
		public double cleanAngle(ref double angle)
		{
			
			while (angle < (double) 0) angle = angle +    (double)  2*Math.PI;
			while (angle >  (double) 2*Math.PI) angle = angle - (double)  2*Math.PI;

			return angle; 
		}	// end of public double cleanAngle(ref double angle)

		/// <summary>
		/// Returns the angle of (dX, dY) in the range 0 to 2π. For example, (1, -1) gives atan(-1)
		/// = -π/4, and adding 2π makes it 7π/4. When dX is zero, the answer is π/2 or 3π/2
		/// depending on the sign of dY. Zero dY with zero dX gives π/2.
		/// </summary>
		public double arcTan(double dX, double dY) {
			
			double dAngle = (double)0;

			if(dX == (double) 0) if(dY < (double) 0) dAngle =(double) ( 3*Math.PI/2); else dAngle =(double) (Math.PI/2);
			else {
				dAngle = Math.Atan(dY/dX);
				
				// Atan only covers -π/2 to π/2, so both left-hand quadrants get π added. For
				// example, (-1, -1) gives π + π/4 = 5π/4.
				if( dX < (double) 0) {
					if(dY < (double) 0) dAngle =  (double) Math.PI + dAngle; else dAngle =  (double) Math.PI + dAngle;
				}
				else if(dX > (double) 0) {
					if(dY < (double) 0) dAngle =  (double) 2*Math.PI + dAngle; else ;
				} 
			} // end is dX != 0
			cleanAngle(ref dAngle);

			return dAngle;
		} // end of public double arcTan(double dX, double dY)

		
		// =============================================================================== //
		//
		//	 Conversion functions
		//
		// =============================================================================== //
		public enuUnitTypes getTypeFromString(string strType) {
			if(strType != null) {
				strType = strType.ToUpper();
				for(enuUnitTypes Type = enuUnitTypes.cavalry; Type < enuUnitTypes._num_UnitTypes; Type++)
					if(Type.ToString().ToUpper().CompareTo(strType) == 0) return Type;
			}
			return enuUnitTypes._num_UnitTypes;
		} // end of public enuUnitTypes getTypeFromString(string strType)
		/// <summary>
		/// The match ignores case. Null or unknown text returns _numUnitRanks as a sentinel. The
		/// match needs the exact enum spelling, for example "FIELD_MARSHALL".
		/// </summary>
		public enuUnitRanks getRankFromString(string strRank) {
			if(strRank != null) {
				strRank = strRank.ToUpper();
				for(enuUnitRanks Type = enuUnitRanks.lieutenant; Type < enuUnitRanks._numUnitRanks; Type++)
					if(Type.ToString().ToUpper().CompareTo(strRank) == 0) return Type;
			}
			return enuUnitRanks._numUnitRanks;
		} // end of public enuUnitRanks getRankFromString(string strRank)
		
		// =============================================================================== //
		//
		//	Graphics functions
		//
		// =============================================================================== //
		public Bitmap getFontBitMap(string strText) {
			Font font = new Font("Arial", 72, FontStyle.Bold);
			Size size = TextRenderer.MeasureText(strText, font);
			Bitmap bitcmp = new Bitmap(size.Width, size.Height);
			using (Graphics graphics = Graphics.FromImage(bitcmp)) {
				graphics.FillRectangle(
					Brushes.White,
					new RectangleF(0, 0, size.Width, size.Height));
				graphics.DrawString(
					strText, font, Brushes.Black,
					new PointF(0, 0)
					);
			}
			font.Dispose();
			
			return bitcmp;
		} // end of public bitmap getFontBitMap(string strText)
	
		public Image getFontImage(char c) {
			// Only the digits and '/' have glyphs. Any other character falls back to the '0' glyph
			// instead of failing.
			switch(c) {
				case '0': return Battlefield_Simulator_2019.Resources.Font_0;
				case '1': return Battlefield_Simulator_2019.Resources.Font_1;
				case '2': return Battlefield_Simulator_2019.Resources.Font_2;
				case '3': return Battlefield_Simulator_2019.Resources.Font_3;
				case '4': return Battlefield_Simulator_2019.Resources.Font_4;
				case '5': return Battlefield_Simulator_2019.Resources.Font_5;
				case '6': return Battlefield_Simulator_2019.Resources.Font_6;
				case '7': return Battlefield_Simulator_2019.Resources.Font_7;
				case '8': return Battlefield_Simulator_2019.Resources.Font_8;
				case '9': return Battlefield_Simulator_2019.Resources.Font_9;
				case '/': return Battlefield_Simulator_2019.Resources.Font_RightSlash;
			}
			return Battlefield_Simulator_2019.Resources.Font_0;

		} // end of public Image getFontImage(char c)

	} // end of public class classBattle

} // end of namespace battle
