/*
 * A one-shot booster: ActionStart lights it and ActionEnd does nothing, so it burns until empty.
 * Each burning update spends DT × 25 fuel and calls Boost(250), so the 100 filled in by Deploy
 * lasts 4 units of DT. Deploy creates the blue flame child at the nozzle and must run before
 * Update uses it.
 */
namespace CyriRen
{
   internal class SolidFuelRocket : Engine
   {
      protected double UseRate = 25;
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

      public override void Update(double DT)
      {
         base.Update(DT);

         if (Ignition && Fuel > 0)
         {
            Flame.Active = true;

            Fuel -= DT * UseRate;
            // Clamped so that an overshooting last step leaves zero instead of a negative tank.
            if (Fuel < 0)
               Fuel = 0;

            Boost(250);
         }
         else {
            Flame.Active = false;
         }
      }

      public override void Deploy()
      {
         base.Deploy();
         Flame = World.Make("EngineExhaust", this, new Vector(0, .95), 0) as EngineExhaust;
         Flame.Scale = new Size(1, 3);
         Flame.FlameType = "Blue Flame";

         Fuel = 100;
      }

      protected override void Init()
      {
         base.Init();
         TextureSize = 2;
         Mass = 1.5f;
         HP = 20;
         CollisionMap = new Vector[]{
            new Vector(0,-1),
            new Vector(-.5,1),
            new Vector(.5,1)
         };

         ClearanceMap = new Vector[] {
            new Vector(0.5f,1),
            new Vector(0.5f,100),
            new Vector(-0.5f,100),
            new Vector(-0.5f,1)
         };

         // A single mount point at the tip, where the collision triangle's apex is.
         AttachPoints = new Vector[] {
            new Vector( 0, -1 )
         };
         Name = "Solid Fuel Rocket";
         Texture = new Texture("ShipParts.SolidRocket");
         Icon = "ShipParts.IconsA.SolidFuelRocket";
         ListOrder = 15;

         PartGUI = "TurboBoostGUI";
         Usable = true;
      }
   }
}
