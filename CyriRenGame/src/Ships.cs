/*
 * These are test and support entities. ShotSpawner fires a CannonShot forward every two seconds,
 * using the same spawn math as Weapon.MakeShot. ShieldProjector is a static, damageable body that
 * creates a ShieldBubble child in Deploy and destroys it along with itself. EntityMaker spawns
 * entities of ChildType at a fixed interval up to MaxChildren. Once full, it prunes destroyed
 * entries so that later ticks can refill the freed slots.
 */
using System;
using System.Collections.Generic;

namespace CyriRen
{
    class ShotSpawner : Entity
    {
        double FireTime = 2;
        double Cooldown;
        public override void Update(double DT)
        {
            base.Update(DT);
            // Cooldown starts at 0, so the first shot fires on the first update.
            Cooldown -= DT;
            if(Cooldown<=0)
            {
                MakeShot("CannonShot", Vector.Empty, 0, 20);
                Cooldown = FireTime;
            }
        }
        protected override void Init()
        {
            base.Init();
            Name = "Shot Spawner";
            Texture = new Texture("ShipBuilder.PivotIndicatorActive");
            Solid = false;
            TextureSize = 1;
        }
        protected Entity MakeShot(string TypeName, Vector OLoc, Angle OAng, double Speed)
        {
            Vector tempVel = Velocity + ((Vector)OAng + Rotation) * Speed;
            Entity shot = World.Make(TypeName,
                null,
                Location + (OLoc+Rotation),
                OAng + Rotation,
                tempVel
            );
            if (shot is EnergyProjectile)
                (shot as EnergyProjectile).Source = Parent;
            return shot;
        }
    }
    class ShieldProjector : Entity, Damageable
    {
        ShieldBubble Bubble;
        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            CollisionMap = new Vector[]{
                new Vector(0,1),
                new Vector(0.25,0),
                new Vector(0,-1),
                new Vector(-0.25,0)
            };
            Mass = 1;
            _HP = 20;
            DrawOrder = 20;
            Static = true;
            Name = "Shield Projector";
            Texture = new Texture("ShipParts.Shield");
        }
        double _HP;
        public double HP { get { return _HP; } set { _HP = value; } }
        public void Damage(
            Entity Damager,
            Entity Responsible,
            double Amount)
        {
            // Destruction needs HP strictly below zero. From 20 HP, two hits of 10 leave 0 and the
            // projector survives; a third hit destroys it.
            HP -= Amount;
            if (HP < 0)
            {
                // A MuzzleFlash enlarged to size 4 is spawned at the projector's position as the
                // burst.
                Entity boom = World.Make("MuzzleFlash", null, Location);
                boom.TextureSize = 4;
                Destroy();
            }
        }
        public void Death(
            Entity Damager,
            Entity Responsible)
        {
        }
        public override void Destroy()
        {
            base.Destroy();
            // The bubble is a separate world entity, so it is destroyed explicitly here.
            if (Bubble != null)
            {
                Bubble.Destroy();
                Bubble = null;
            }
        }
        public override void Deploy()
        {
            base.Deploy();
            // The bubble is a child at the projector's origin. The as cast leaves it null if the
            // made entity is not a ShieldBubble, which Destroy checks.
            Bubble = World.Make("ShieldBubble",
                this, Vector.Empty) as ShieldBubble;
        }
    }
    class EntityMaker : Entity
    {
        string ChildType;
        int MaxChildren;
        double MakeInterval;
        double LastMake;
        List<Entity> Children = new List<Entity>();
        public override void Update(double DT)
        {
            base.Update(DT);
            // The maker acts once per MakeInterval of World.Time: each tick it either adds one
            // child moving at (10, 10) or, when full, prunes. With interval 4, children appear at
            // about 4, 8 and 12, pruning happens at 16, and a freed slot refills at 20.
            if (World.Time > LastMake + MakeInterval)
            {
                LastMake = World.Time;
                if (Children.Count < MaxChildren)
                {
                    Children.Add(World.Make(ChildType, null, Location, Rotation, new Vector(10, 10)));
                }
                else
                {
                    // Destroyed entries are removed through a copy because Children cannot be
                    // modified while it is being enumerated.
                    List<Entity> ToRemove = new List<Entity>();
                    foreach (Entity E in Children)
                        ToRemove.Add(E);
                    foreach (Entity E in ToRemove)
                        if (E.Destroyed)
                            Children.Remove(E);
                }
            }
        }
        protected override void Init()
        {
            base.Init();
            ChildType = "Ball";
            MaxChildren = 3;
            MakeInterval = 4;
            Texture = new Texture("ShipBuilder.PivotIndicator");
            Name = "Entity Maker";
            Solid = false;
            Static = true;
        }
        public override void Destroy()
        {
            base.Destroy();
            // Only the list is cleared; the spawned entities stay in the world.
            Children.Clear();
        }
    }
}
