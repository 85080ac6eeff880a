using System;
using System.Collections.Generic;
using System.Reflection;
using SlimDX;
using SlimDX.Direct3D9;
using SlimDX.Windows;
#region Map Property Attribute
[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
public sealed class MapProperty : Attribute
{
    public string Name;
    public MapProperty() { Name = string.Empty; }
    public MapProperty(string Name) { this.Name = Name; }
}
#endregion

namespace CyriRen
{
    /// <summary>
    /// Abstract base for every placed object. Location, Rotation, Scale, Solid and Visible are
    /// stored local to Parent and composed up the Parent chain on read.
    /// </summary>
    public abstract class Entity : CyriRenObject
    {
        #region Variables
        [MapProperty]
        public string Name;
        public string EntityType
        {
            get {
                // Resolved lazily from the runtime type, because this can be read before Make or
                // Deploy has assigned the type name.
                if (_EntityType == null) { _EntityType = EntityDB.GetName(this.GetType()); }
                return _EntityType;
            } //Need to initialize it if this gets run before deploy
            internal set { _EntityType = value; }
        }
        private string _EntityType;

        [MapProperty]
        public bool Static = false;
        /// <summary>
        /// Gets whether this Entity has been destroyed. It is safe to ignore this Entity.
        /// </summary>
        public bool Destroyed
        {
            // Destroy nulls World, so any Entity not yet added to a World also reads as destroyed.
            get { return World == null; }
        }
        //run time variables
        [MapProperty]
        public Vector Acceleration;
        [MapProperty]
        public double Torque = 0;
        [MapProperty]
        public Vector Velocity;
        [MapProperty]
        public double Spin = 0;

        //position variables
        public Entity Parent;
        public World World;
        public bool CanInfluence;

        [MapProperty("Mass")]
        public double BaseMass = 0;
        [MapProperty("Location")]
        public Vector LocalLocation;
        /// <summary>
        /// Gets or sets the absolute (World Space) Location of the Entity
        /// </summary>
        public Vector Location
        {
            get {
                if (Parent != null)
                    return LocalLocation * Parent.Scale + Parent.Rotation + Parent.Location;
                return LocalLocation;
            }
            // The setter writes the local value directly, so a value read from the getter on a
            // parented Entity must not be written back unchanged.
            set { LocalLocation = value; }
        }

        [MapProperty("Rotation")]
        public Angle LocalRotation;
        /// <summary>
        /// Gets or sets the absolute (World Space) Rotation of the Entity
        /// </summary>
        public Angle Rotation
        {
            get {
                if (Parent != null)
                    return LocalRotation + Parent.Rotation;
                return LocalRotation;
            }
            set { LocalRotation = value; }
        }
        /// <summary>
        /// Gets or sets the absolute (World Space) Mass of the Entity
        /// </summary>
        public double Mass
        {
            // Mass grows with area. A BaseMass of 2 at scale (3, 0.5) reads as 3. The setter
            // stores the value unscaled, so Mass = Mass changes it whenever the scale is not
            // identity.
            get { return BaseMass * this.Scale.X * this.Scale.Y; }
            set { BaseMass = value; }
        }
        [MapProperty("Scale")]
        public Size LocalScale = Size.Identity;
        /// <summary>
        /// Gets or sets the absolute (World Space) Scale of the Entity
        /// </summary>
        public Size Scale
        {
            get {
                if (Parent != null)
                    return LocalScale * Parent.Scale;
                return LocalScale;
            }
            set { LocalScale = value; }
        }

        /// <summary>
        /// Gets or sets the absolute (World Space) solidity of the entity. Returns if the parent is solid. ONLY deals with collision.
        /// </summary>
        public bool Solid
        {
            get
            {
                if (Parent != null)
                    return _Solid && Parent.Solid;
                return _Solid;
            }
            set { _Solid = value;}
        }
        [MapProperty("Solid")]
        public bool _Solid = true;

        /// <summary>
        /// When true and the Entity has a Parent, the Entity takes its Velocity and Spin from its Parent.
        /// </summary>
        public bool HardAttach = true;
        #endregion
        #region Collision Shape Variables
        //collisions
        public double Elasticity = 1;
        /// <summary>
        /// When true, collisions do not move this Entity; the other side bounces off it as off a Static one.
        /// </summary>
        public bool NoBounce = false;
        protected double CollisionRadius = 0;
        protected Vector[] CollisionMap = null;
        #endregion
        #region Texture Variables
        [MapProperty]
        public Texture Texture = new Texture(string.Empty);
        [MapProperty("Design Texture")]
        public Texture DesignTexture = new Texture(string.Empty);
        [MapProperty("Visible")]
        public bool _Visible = true;
        public Size TextureSize = Size.Identity;
        public Size DesignSize = Size.Identity;
        public Vector TextureOffset = Vector.Empty;
        private short _DrawOrder = 0;
        protected string AnimationSet;
        private AnimationSequence AnimationCurrentSequence = new AnimationSequence();
        private AnimationFrame AnimationCurrentFrame = new AnimationFrame();
        private int AnimationFrameIndex = -1;
        private double AnimationTime = -1;
        #endregion

        #region Collision Shape Getters/Setters
        /// <summary>
        /// An array of Vectors defining the corners of a square.
        /// </summary>
        protected static Vector[] CollisionMapSquare
        {
            get
            {
                // A fresh array is built on every read, so callers may change it without affecting
                // other Entities.
                Vector[] d = new Vector[4];
                d[0] = new Vector(-0.5,-0.5);
                d[1] = new Vector(-0.5, 0.5);
                d[2] = new Vector(0.5, 0.5);
                d[3] = new Vector(0.5, -0.5);
                return d;
            }
        }
        /// <summary>
        /// Returns an array of Vectors on a regular polygon
        /// </summary>
        /// <param name="Sides">Number of sides for the polygon, exterior angle is calculated as 2PI / Sides</param>
        /// <returns></returns>
        protected static Vector[] CollisionMapPolygon(int Sides)
        {
            Vector[] d = new Vector[Sides];
            // The step between points, 2PI/Sides. For example, 4 sides
            // gives steps of PI/2 on a circle of radius 0.5. Sides of 0 leads to division by zero.
            Angle Step = 2 * Math.PI / Sides;
            for (int i = 0; i < Sides; i++)
                d[i] = new Vector(0.5, 0) + (Step * i);
            return d;
        }

        public double Radius
        {
            get
            {
                // The radius is computed once and cached. Zero is the "not yet computed" marker,
                // so a map whose points all lie at the origin is scanned again on every read.
                if (CollisionRadius == 0d && CollisionMap != null)
                {
                    CollisionRadius = 0;
                    foreach (Vector c in CollisionMap)
                        if (c.Magnitude > CollisionRadius)
                            CollisionRadius = c.Magnitude;
                }
                // With unequal scale, the root mean square of the two axes is used. A scale of (3,
                // 1) gives sqrt(5), about 2.236.
                if (Scale.X == Scale.Y)
                    return CollisionRadius * Scale.X;
                else 
                    return CollisionRadius * Math.Sqrt((Scale.X * Scale.X + Scale.Y * Scale.Y) / 2);
            }
        }
        /// <summary>
        /// Gets a list of points defining the collision shape for this Entity. Is null if there is no shape.
        /// </summary>
        public Vector[] Shape
        {
            get
            {
                if (CollisionMap == null) { return null; }
                Vector[] returns = new Vector[CollisionMap.Length];
                for (int i = 0; i < CollisionMap.Length; i++)
                    returns[i] = CollisionMap[i] * Scale + Rotation + Location;
                return returns;
            }
        }
        #endregion
        #region Texture Getter/Setters

        public bool Visible
        {
            get
            {
                if (Parent != null)
                    return _Visible && Parent.Visible;
                return _Visible;
            }
            set { _Visible = value; }
        }

        public short DrawOrder
        {
            get { return _DrawOrder; }
            protected set { _DrawOrder = value; }
        }
        #endregion
        #region Animation Management

        public void PlayAnimation(string Sequence)
        {
            // A null AnimationSet passes this check and is handed to GetSequence.
            if (AnimationSet == string.Empty) { return; }
            AnimationSequence Found = SpriteAnimation.GetSequence(AnimationSet, Sequence);
            // A null sequence Name means the lookup found nothing. The current animation then
            // plays on rather than throwing.
            if (Found.Name != null)
            {
                AnimationCurrentSequence = Found;
                AnimationFrameIndex = AnimationCurrentSequence.StartFrame;
                AnimationCurrentFrame = SpriteAnimation.GetFrame(AnimationSet, AnimationFrameIndex);
                // This reads World.Time, so it needs the Entity to be in a World.
                AnimationTime = this.World.Time;
                this.Texture = (Texture)AnimationCurrentFrame.Image;
            }
        }
        public void StopAnimation()
        {
            AnimationCurrentSequence = new AnimationSequence();
            AnimationCurrentFrame = new AnimationFrame();
            AnimationFrameIndex = -1;
            AnimationTime = -1;
        }
        private void NextAnimationFrame()
        {
            if (AnimationFrameIndex == AnimationCurrentSequence.EndFrame)
            {
                // When LoopFrame equals EndFrame, the sequence plays once and then stops instead
                // of looping.
                if (AnimationFrameIndex == AnimationCurrentSequence.LoopFrame)
                {
                    this.StopAnimation();
                    return;
                }
                else
                    AnimationFrameIndex = AnimationCurrentSequence.LoopFrame;
            }
            else
                AnimationFrameIndex++;
            AnimationCurrentFrame = SpriteAnimation.GetFrame(AnimationSet, AnimationFrameIndex);
            AnimationTime = this.World.Time;
            this.Texture = (Texture)AnimationCurrentFrame.Image;
        }
        #endregion

        #region Map Properties
        /// <summary>
        /// Given a list of properties from a .map file object, sets all values from said list this Entity
        /// </summary>
        /// <param name="List">An Property array taken from a .map file</param>
        public void LoadMapProperties(Property[] List)
        {
            foreach (Property p in List)
                this.SetMapProperty(p);
        }
        /// <summary>
        /// Sets the value of p to the associated Map Attributed field in this Entity
        /// </summary>
        /// <param name="P">An Property object which has its Name and Value set.</param>
        public void SetMapProperty(Property P)
        {
            FieldInfo F = this.GetMPField(P.Name);
            // The type must match exactly. A value boxed as int will not set a double field; it is
            // logged and skipped.
            if (F != null && F.FieldType == P.Value.GetType())
                F.SetValue(this, P.Value);
            else
                this.Log("SetMapProperty could not set property " + P.Name);
        }
        /// <summary>
        /// Returns an array of all Map Attributed properties which are set for saving in this Entity
        /// </summary>
        /// <returns>An array of Property objects</returns>
        public Property[] SaveMapProperties()
        {
            List<Property> List = new List<Property>();
            FieldInfo[] Fields = this.GetType().GetFields();
            foreach (FieldInfo Field in Fields)
                foreach (Attribute Attr in Field.GetCustomAttributes(true))
                {
                    // Only the first MapProperty on a field is saved, because of the break below.
                    // With AllowMultiple, any later names on the same field are ignored here.
                    if (Attr as MapProperty == null)
                        continue;//if this isnt a MapProperty

                    if (Field.GetValue(this) == null)
                    {
                        // A null string is saved as empty so that the field still round-trips.
                        // Null values of any other type are dropped from the save.
                        if (Field.FieldType.ToString() == "System.String")
                            if (((MapProperty)Attr).Name != string.Empty) List.Add(new Property { Name = ((MapProperty)Attr).Name, Value = string.Empty });
                            else List.Add(new Property { Name = Field.Name, Value = string.Empty });
                        else LogFile.Write("Saving Map Properties: " + Field.Name + " had its value set to null. It will not be processed.");
                    }

                    else if (((MapProperty)Attr).Name != string.Empty) //if we have a Name set for the MapProperty
                        List.Add(new Property { Name = ((MapProperty)Attr).Name, Value = Field.GetValue(this) });
                    else
                        List.Add(new Property { Name = Field.Name, Value = Field.GetValue(this) });
                    break;
                }
            return List.ToArray();
        }
        /// <summary>
        /// Given the specified property name, returns the defined Map Attributed property
        /// </summary>
        /// <param name="PropertyName">Name of the property, Attribute.Name or the actual variable name of the property itself (in that order, case sesitive) </param>
        /// <returns>An Property object if found, otherwise it returns an Property object with empty variables</returns>
        public Property GetMapProperty(string PropertyName)
        {
            FieldInfo F = this.GetMPField(PropertyName);
            if (F == null) { return new Property(); }
            return new Property { Name = PropertyName, Value = F.GetValue(this) };
        }
        /// <summary>
        /// Returns the FieldInfo in GetType().GetFields() which matches the given property.
        /// </summary>
        /// <param name="_Name">The names of the property.</param>
        /// <returns></returns>
        private FieldInfo GetMPField(string _Name)
        {
            FieldInfo[] Fields = this.GetType().GetFields();
            foreach (FieldInfo Field in Fields)
                foreach (Attribute Attr in Field.GetCustomAttributes(true))
                    if (Attr as MapProperty != null)
                        if (((MapProperty)Attr).Name == _Name || Field.Name == _Name)
                            return Field;
            this.Log("Could not find Map Property named " + _Name);
            return null;
        }
        #endregion


        protected Entity() { }

        protected override void Init()
        {
            Name = "Nameless Entity";
        }
        public override void Deploy()
        {
            base.Deploy();
        }
        public override void Update(double DT)
        {
            base.Update(DT);

            //if we're playing a sprite animation
            if (AnimationTime >= 0d && World.Time > AnimationTime + (AnimationCurrentFrame.Rate / 1000d))
                NextAnimationFrame();

            // Static Entities skip all motion, but the animation above still advances.
            if (Static) { return; }
            if (Parent != null && HardAttach)
            {
                // A hard-attached child copies its motion and returns before integration. Its
                // position follows the parent through the composed Location getter.
                Velocity = Parent.Velocity;
                Spin = Parent.Spin;
                return;
            }
            // Acceleration and Torque are used up once per step, so ApplyForce has to be called
            // again each frame for a force to keep acting.
            Velocity += Acceleration * DT;
            Acceleration = Vector.Empty;
            Spin += Torque * DT;
            Torque = 0;
            Location = LocalLocation + (Velocity * DT);
            Rotation = LocalRotation + (Spin * DT);
        }
        /// <summary>
        /// Applies the given acceleration and torque next pass.
        /// </summary>
        /// <param name="ACC">Acceleration to be applied.</param>
        /// <param name="TRQ">Torque to be applied.</param>
        public void ApplyForce(Vector ACC, double TRQ)
        {
            Acceleration += ACC;
            Torque += TRQ;
        }
        /// <summary>
        /// Determines if this entity is required to check for collisions with the other entity.
        /// </summary>
        /// <param name="Other">Entity which may want to check for collisions with this.</param>
        /// <returns>If the given Entity does not want collision tests, returns true.</returns>
        public virtual bool SkipCollision(Entity Other)
        {
            if (Other.Parent == this || Parent == Other) {return true;}
            return false;
        }
        /// <summary>
        /// Function called on both entities when a collision is about to be resolved. Velocity, Spin, and Location have yet to be changed. NOTE: Other may be null!
        /// </summary>
        /// <param name="Other">The other entity in the collision. May be null.</param>
        /// <param name="CT">The time of the collision, on a scale of 0 to 1 over the DT.</param>
        /// <param name="DT">The delta time in seconds since the last frame.</param>
        /// <param name="CL">The location of the collisions in World Space.</param>
        /// <param name="CF">The vector of the force applied.</param>
        public virtual void Collision(Entity Other, double CT, double DT, Vector CL, Vector CF) {}
        public virtual void Draw(SpriteCache Cache)
        {
            // The offset is scaled and rotated like a collision point, so the sprite stays fixed
            // to the body.
            if (Visible && this.Texture.Valid)
                Cache.AddWorldSprite(ref Texture, Location + (TextureOffset * Scale + Rotation), Rotation, TextureSize * Scale);
        }
        public virtual void DesignDraw(SpriteCache Cache)
        {
            if (DesignTexture.Valid)
                Cache.AddWorldSprite(ref DesignTexture, Location + (TextureOffset * Scale + Rotation), Rotation, TextureSize * Scale);
            else
                Cache.AddWorldSprite(ref Texture, Location + (TextureOffset * Scale + Rotation), Rotation, TextureSize * Scale);
        }

        protected Angle AngleTo(Entity Target)
        {
            // The result is the signed turn from the facing to the target, brought into the range
            // -PI to PI. For example, a raw 3PI/2 becomes -PI/2.
            Angle theta = ((this.Rotation - (Angle)(Target.Location - this.Location)) % (Math.PI * 2));
            if (theta > 0 && theta > Math.PI)
                theta -= (Math.PI * 2);
            if (theta < 0 && theta < -1 * Math.PI)
                theta += (Math.PI * 2);
            return theta;
        }
        public static Entity Make(string TypeName)
        {
            Type Type = EntityDB.Get(TypeName);
            if (Type == null) { LogFile.Write("[Entity] Making new Entity: Given type " + TypeName + " was not found."); return null; }
            // The type needs a public parameterless constructor. Types that do not derive from
            // Entity give null.
            Entity NewEnt = Activator.CreateInstance(Type) as Entity;
            if (NewEnt == null) { LogFile.Write("[Entity] Making new Entity: Failed to load Entity of type " + TypeName); return null; }
            NewEnt.EntityType = TypeName;
            return NewEnt;
        }

        /// <summary>
        /// Checks if a line trace is to be cast between this entity and the given entity.
        /// </summary>
        /// <param name="A">The other entity to check for an exception between.</param>
        /// <returns>TRUE if this and A are not to collide, FALSE if a line trace should be cast.</returns>
        public virtual bool TraceLineException(Entity A) { return false; }
        /// <summary>
        /// Attaches an entity to this Entity. Entity will be rotationally invariant, and orbit this Entity, adding its mass and hitboxes to the collisions list.
        /// </summary>
        /// <param name="A">The entity to attach relative to this Entity.</param>
        /// <param name="AttLoc">The attaching vector of where A should be attached to This</param>
        /// <param name="AttAng"></param>
        public virtual void Attach(Entity A, Vector AttLoc, double AttAng)
        {
            // Detaching first keeps the old parent's child list and radius consistent.
            if (A.Parent != null) { A.Parent.Detach(A); }
            A.Parent = this;
            // Because the Parent is already set, these setters store AttLoc and AttAng as local
            // values.
            A.Location = AttLoc;
            A.Rotation = AttAng;
            if (A.HardAttach)
            {
                A.Velocity = Velocity;
                A.Spin = Spin;
            }
        }
        /// <summary>
        /// Grabs the given Entity and attaches it to this.
        /// </summary>
        /// <param name="A">Entity to be attached to this Entity.</param>
        public virtual void Grab(Entity A)
        {
            // The world-space difference is passed as the local offset and is neither unscaled nor
            // unrotated, so it is exact only for an unrotated parent at scale 1.
            this.Attach(A, A.Location - this.Location, A.Rotation - this.Rotation);
        }
        /// <summary>
        /// Detaches the given Entity from this Parent. NOTE: Does not stop the entity from orbiting. Make sure the Entity is logged into its new Parent, or that the Parent is destroyed.
        /// </summary>
        /// <param name="A">Entity to be detached from this Entity.</param>
        public virtual void Detach(Entity A)
        {
            A.Parent = null;
        }
        public override void Destroy()
        {
            if (Parent != null)
            {
                Parent.Detach(this);
                Parent = null;
            }
            if (World != null)
            {
                World.RemoveChild(this);
                World = null;
            }

            // These write only the Entity's own flags, and Solid and Visible never return true
            // while a parent's flag is false.
            Solid = false;
            Visible = false;
        }
    }

    /// <summary>
    /// An Entity that owns children. It keeps them in DrawOrder for drawing and moves its own
    /// centre of mass as they are added.
    /// </summary>
    public class Group : Entity
    {
        public List<Entity> Children = new List<Entity>();

        protected override void Init()
        {
            base.Init();
            Name = "Group";
        }
        public override void Attach(Entity A, Vector AttLoc, double AttAng)
        {
            // The child leaves the World's list because the Group now updates and draws it.
            World.RemoveChild(A);
            base.Attach(A, AttLoc, AttAng);

            int x;
            // Insert goes after any existing children with the same DrawOrder, so ties keep their
            // attach order.
            for (x = 0; x < Children.Count; x++)
                if (A.DrawOrder < Children[x].DrawOrder) { break; }
            Children.Insert(x, A);

            if (!Static && A.Mass > 0d)
            {
                //factor out previous CoM
                Vector pMass = A.LocalLocation.Normalized * (A.LocalLocation.Magnitude * A.Mass / (A.Mass + Mass));
                Mass += A.Mass;
                foreach (Entity E in Children)
                    E.LocalLocation -= pMass;
                // The Group moves onto the new centre of mass, so its children stay where they were.
                LocalLocation += pMass * Scale + Rotation;
            }

            //update collision radius for distance calculations
            if (A.Shape != null)
            {
                // Shape is in world space, so the radius is measured from the group's Location.
                foreach (Vector S in A.Shape)
                    if ((S - Location).Magnitude > CollisionRadius)
                        CollisionRadius = (S - Location).Magnitude;
            }
            else if ((A.LocalLocation + A.LocalLocation.Normalized * A.Radius).Magnitude > CollisionRadius)
                CollisionRadius = (A.LocalLocation + A.LocalLocation.Normalized * A.Radius).Magnitude;
        }

        public override void Detach(Entity A)
        {
            for (int x = 0; x < Children.Count; x++)
                if (Children[x] == A)
                {
                    Children.RemoveAt(x);
                    break;
                }
            
            // The radius is rebuilt from the remaining children rather than reduced, because the
            // removed child may not have been the farthest.
            CollisionRadius = 0;
            foreach (Entity E in Children)
            {
                if (E.Shape != null)
                {
                    foreach (Vector S in E.Shape)
                        if ((S - Location).Magnitude > CollisionRadius)
                            CollisionRadius = (S - Location).Magnitude;
                }
                else if ((E.LocalLocation + E.LocalLocation.Normalized * E.Radius).Magnitude > CollisionRadius)
                    CollisionRadius = (E.LocalLocation + E.LocalLocation.Normalized * E.Radius).Magnitude;
            }
            
            base.Detach(A);
        }

        public override void Update(double DT)
        {
            base.Update(DT);
            for (int i = 0; i < Children.Count; i++)
                Children[i].Update(DT); //no need to set children's world as its already done by the world
        }
        public override void Destroy()
        {
            base.Destroy();
            // Clear runs after base.Destroy has removed the group from its World.
            this.Clear();
        }
        /// <summary>
        /// Destroys all children Entities and Empties the Children list
        /// </summary>
        public virtual void Clear()
        {
            //Can not use a foreach to destroy children lest they destroy last minute additions
            List<Entity> Copy = new List<Entity>();
            foreach (Entity E in Children)
                Copy.Add(E);
            foreach (Entity E in Copy)
                E.Destroy();
            Children.Clear();
        }
        public override void Draw(SpriteCache Cache)
        {
            if (Visible)
                foreach (Entity E in Children)
                    E.Draw(Cache);
        }
    }
}
