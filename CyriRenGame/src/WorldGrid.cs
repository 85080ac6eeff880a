/*
 * Draws a background grid around the camera with lines every 10 units, snapped to multiples of 10
 * so the lines stay fixed in the world as the camera moves.
 */
using System;

namespace CyriRen
{
   class WorldGrid : Entity
   {
      double UnitsPerLine = 10;
      Texture GridColor = "#004400";

      protected override void Init()
      {
         base.Init();

         Name = "World Grid";
         Solid = false;
         Visible = true;

         CollisionRadius = double.PositiveInfinity;
      }

      public override void Draw( SpriteCache Cache )
      {
         Vector WL = World.CameraLocation;
         double CZ = World.CameraZoom;

         double ScrollX = Math.Round( WL.X / UnitsPerLine ) * UnitsPerLine;
         double ScrollY = Math.Round( WL.Y / UnitsPerLine ) * UnitsPerLine;

         // The line count grows with zoom: CZ 100 gives ExtraLines 5, so the loop runs a = −7 to 6
         // and draws 14 lines each way. Line thickness and length also scale with CZ.
         int ExtraLines = (int)( CZ / UnitsPerLine / 2 );

         for (int a = -ExtraLines-2; a < ExtraLines + 2; a++ )
         {
            Cache.AddBackgroundSprite( ref GridColor, new Vector(ScrollX + a * UnitsPerLine, WL.Y), 0, new Size( CZ * 0.0025, CZ * 2 ) );
            Cache.AddBackgroundSprite( ref GridColor, new Vector(WL.X, ScrollY + a * UnitsPerLine), 0, new Size( CZ * 2, CZ * 0.0025 ) );
         }
      }
   }
}
