/*
 * A one-shot rocket: ActionStart lights it and ActionEnd does nothing, so once lit it burns until
 * its fuel is gone. Each burning update spends DT × 10 fuel, calls Boost(1000) and keeps the blue
 * flame on, so a tank of 100 lasts 10 units of DT. Deploy creates the flame and fills the tank,
 * and it must run before Update reads Flame.
 */
using System;

namespace CyriRen
{
   internal class OmegaRocket : Engine
   {
      protected double UseRate = 10;
      private EngineExhaust Flame;

      public bool Ignition = false;
      protected double Fuel;

      public override void ActionStart()
      {
         Ignition = true;
      }

      public override void ActionEnd()
      {
      }

      public override void Update( double DT )
      {
         base.Update(DT);

         if (Ignition && Fuel > 0)
         {
            Flame.Active = true;

            Fuel -= DT * UseRate;
            if (Fuel < 0)
               Fuel = 0;

            Boost(1000);
         } else {
            Flame.Active = false;
         }
      }

      public override void Deploy()
      {
         base.Deploy();
         Flame = World.Make("EngineExhaust",this,new Vector(0,2),0) as EngineExhaust ;
         Flame.Scale = 4;
         Flame.FlameType = "Blue Flame";

         Fuel = 100;
      }

      protected override void Init()
      {
         base.Init();
         TextureSize = new Size(2,4);
         Mass = 8.0f;
         HP = 50;
         CollisionMap = new Vector[]{
            new Vector(0,-Math.Sqrt(3)),
            new Vector(-1,0),
            new Vector(-1,2),
            new Vector(1,2),
            new Vector(1,0)
         };

         // A 2-wide strip running from the nozzle edge at y = 2 out to y = 100.
         ClearanceMap = new Vector[] {
            new Vector(1,2),
            new Vector(-1,2),
            new Vector(-1,100),
            new Vector(1,100)
         };

         // The tip and the two side corners of the collision shape.
         AttachPoints = new Vector[] {
            new Vector(0,-Math.Sqrt(3)),
            new Vector(-1,0),
            new Vector(1,0)
         };

         Name = "Omega Rocket";
         Texture = new Texture("ShipParts.OmegaRocket");
         Icon = "ShipParts.IconsA.OmegaRocket";
         ListOrder = 16;

         PartGUI = "TurboBoostGUI";
         Usable = true;
      }
   }
}
