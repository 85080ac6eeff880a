/*
 * A holdable thruster that always gives a small push while ShouldFire allows it and a strong one
 * while held with fuel. Holding it drains DT × 10 fuel and raises the push from 4 to 50 under the
 * blue flame; otherwise fuel refills at DT × 4 up to 100 under the red flame. When ShouldFire is
 * false there is no push and no flame, but fuel still refills. A full tank gives 10 units of DT of
 * boost and refills from empty in 25.
 */
namespace CyriRen
{
   internal class TurboBoost : Engine
   {
      private double UseRate = 10;
      private double RechargeRate = 4;
      
      private EngineExhaust RedFlame;
      private EngineExhaust BlueFlame;

      public bool IsFiring = false;
      double Fuel;

      public override void ActionStart()
      {
         IsFiring = true;
      }

      public override void ActionEnd()
      {
         IsFiring = false;
      }

      public override void Update(double DT)
      {
         // This base push is used unless the boost branch replaces it.
         double Amount = 4;
         base.Update(DT);

         if (ShouldFire())
         {
            if (IsFiring && Fuel > 0)
            {
               RedFlame.Active = false;
               BlueFlame.Active = true;
               Amount = 50;

               Fuel -= DT * UseRate;
               if (Fuel < 0)
                  Fuel = 0;
            }
            else if (!IsFiring && Fuel < 100)
            {
               RedFlame.Active = true;
               BlueFlame.Active = false;

               Fuel += DT * RechargeRate;
               if (Fuel > 100)
                  Fuel = 100;
            }
            else {
               // Covers holding with an empty tank and idling with a full one: base push under the
               // red flame.
               RedFlame.Active = true;
               BlueFlame.Active = false;
            }
            Boost(Amount);
         }
         else {
            if (Fuel < 100) {
               Fuel += DT * RechargeRate;
               if (Fuel > 100)
                  Fuel = 100;
            }
            RedFlame.Active = false;
            BlueFlame.Active = false;
         }
      }

      public override void Deploy()
      {
         base.Deploy();
         RedFlame = World.Make("EngineExhaust", this, new Vector( 0, .95 ), 0 ) as EngineExhaust ;
         BlueFlame = World.Make("EngineExhaust", this, new Vector( 0, .95 ), 0 ) as EngineExhaust;
         BlueFlame.Scale =1.75;
         BlueFlame.FlameType = "Blue Flame";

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

         AttachPoints = (new Vector[]{
            new Vector(0,-1)
         });
         Name = "TurboBoost";
         Texture = new Texture("ShipParts.TurboBoost");
         Icon = "ShipParts.IconsA.TurboBoost";
         ListOrder = 13;
         PartGUI = "TurboBoostGUI";
         Usable = true;
      }
   }
}
