/*
	World.cs

	Represents the collection of entities making up the game simulation at a
	given time.
*/

using System;
using System.Collections.Generic;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;

namespace CyriRen
{
	/// <summary>
	/// Holds the live set of entities for one simulation, keeps them sorted by DrawOrder, and steps
	/// them each frame. Update adds DT to Time, updates a snapshot of the entity list, then runs
	/// CollisionTest. CollisionTest finds overlapping solid pairs and builds a contact point,
	/// normal, tangent and depth, which Collision turns into new velocities and spin, and for
	/// static contacts a new position. Maps pass through WorldMap as a Property[][]: the first row
	/// is MetaData, the second names each entity's type, and each later row holds one entity's
	/// non-default properties. TraceLine casts a segment against solid entities, and the camera and
	/// cursor values are read through the owning Universe.
	/// </summary>
	public class World : CyriRenObject
	{
		/// <summary>
		/// Owner that supplies the camera, cursor and console. The constructor sets it and Destroy
		/// clears it, so the members that read it throw NullReferenceException after Destroy.
		/// </summary>
		protected Universe Universe;

		/// <summary>
		/// Sum of every DT passed to Update while Paused is false.
		/// </summary>
		public double Time;

		/// <summary>
		/// When true, Update returns at once, so entities, collisions and Time all stand still.
		/// </summary>
		public bool Paused;

		/// <summary>
		/// Top-level entities in ascending DrawOrder, as kept by Add. Entities that Make attaches
		/// to a Group parent are not stored here.
		/// </summary>
		public List<Entity> Entities = new List<Entity>();

		/// <summary>
		/// Maps the Universe cursor into world space. It scales the cursor by zoom, flips Y,
		/// offsets by the camera location, then applies the camera rotation through the
		/// Vector-minus-Angle operator. Example: zoom 2, a camera at (10,5) and cursor (3,4) give
		/// (16,-3) before the rotation step.
		/// </summary>
		public Vector CursorLocation
		{
			get
			{
				Vector CamLocation;
				double CamRotation, CamZoom;

				Universe.GetCamera(out CamLocation, out CamRotation, out CamZoom);
				return new Vector(	 Universe.CursorLocation.X *  CamZoom + CamLocation.X,
									-Universe.CursorLocation.Y *  CamZoom + CamLocation.Y)
					   -(Angle)CamRotation;
			}
		}

		/// <summary>
		/// This and the next two properties read the Universe camera. When no camera is set they
		/// fall back to 0, Vector.Empty and an Angle of 0.
		/// </summary>
		public double CameraZoom
		{
			get
			{
				if(Universe.Cam != null)
					return Universe.Cam.Zoom;
				return 0;
			}
		}

		public Vector CameraLocation
		{
			get
			{
				if(Universe.Cam != null)
					return Universe.Cam.Location;
				return Vector.Empty;
			}
		}

		public Angle CameraRotation
		{
			get
			{
				if(Universe.Cam != null)
					return Universe.Cam.Rotation;
				return new Angle(0);
			}
		}

		public void ConsoleCommand(string Command)
		{
			Universe.ConsoleCommand(Command);
		}

		/// <summary>
		/// Map-wide properties. LoadMap and EditMap replace it with Props[0], and both save methods
		/// write it back as Props[0]. It is an empty array until a map is read.
		/// </summary>
		public Property[] MetaData = new Property[0];

		public World(Universe U) : base()
		{
			this.Universe = U;
		}


		/// <summary>
		/// Builds an entity of the named type and sets its motion state and World. If Par is given,
		/// it attaches the entity to Par at Loc and Ang. Deploy runs last, so the entity already
		/// has its World, parent and list position. Logs and returns null when the type cannot be
		/// made. A Group parent keeps the new entity out of Entities; any other parent, or none,
		/// puts it in the list, where it is updated and collision-tested at top level.
		/// </summary>
		public Entity Make(string TypeName, Entity Par, Vector Loc, double Ang, Vector Vel, double Spn, Vector Acc, double Trq)
		{
			Entity NewEnt;

			NewEnt = Entity.Make(TypeName);
			if(NewEnt == null)
			{
				Log("[WARNING] Making Entity: could not load Entity type: " + TypeName);
				return null;
			}

			NewEnt.Location = Loc;
			NewEnt.Rotation = Ang;
			NewEnt.Velocity = Vel;
			NewEnt.Spin = Spn;
			NewEnt.Acceleration = Acc;
			NewEnt.Torque = Trq;
			NewEnt.World = this;
			if(Par != null)
			{
				Par.Attach(NewEnt, Loc, Ang);
			}
			if(!(Par is Group))
			{
				Add(NewEnt);
			}
			NewEnt.Deploy();

			return NewEnt;
		}
		/// <summary>
		/// The shorter overloads fill omitted vectors with Vector.Empty and omitted angle, spin and
		/// torque with 0. The name-only form also passes a null parent.
		/// </summary>
		public Entity Make(string TypeName, Entity Par, Vector Loc, double Ang, Vector Vel, double Spin) { return Make(TypeName, Par, Loc, Ang, Vel, Spin, Vector.Empty, 0); }
		public Entity Make(string TypeName, Entity Par, Vector Loc, double Ang, Vector Vel) { return Make(TypeName, Par, Loc, Ang, Vel, 0, Vector.Empty, 0); }
		public Entity Make(string TypeName, Entity Par, Vector Loc, double Ang) { return Make(TypeName, Par, Loc, Ang, Vector.Empty, 0, Vector.Empty, 0); }
		public Entity Make(string TypeName, Entity Par, Vector Loc) { return Make(TypeName, Par, Loc, 0, Vector.Empty, 0, Vector.Empty, 0); }
		public Entity Make(string TypeName, Entity Par) { return Make(TypeName, Par, Vector.Empty, 0, Vector.Empty, 0, Vector.Empty, 0); }
		public Entity Make(string TypeName) { return Make(TypeName, null, Vector.Empty, 0, Vector.Empty, 0, Vector.Empty, 0); }


		/// <summary>
		/// Adds entities from a stored map without clearing the ones already present. Props[1][i]
		/// names entity i's type and Props[i + 2] holds its properties, so Props must have exactly
		/// two more rows than Props[1] has entries. Otherwise nothing is loaded and false is
		/// returned. Returns true even when some types fail to load.
		/// </summary>
		public bool LoadMap(string MapName)
		{
			Property[][] Props;
			int i;

			Props = WorldMap.Load(MapName);
			// Example: three entity entries need five rows, so a map with four rows fails here.
			if(Props.Length != Props[1].Length + 2)
			{
				Log("Loading Map: Number of Entities and number of property lists did not match.");
				return false;
			}

			MetaData = Props[0];

			for(i = 0; i < Props[1].Length; ++i)
			{
				// Entries with another name are skipped, but they still own row i + 2, which keeps
				// later indexes aligned.
				if(Props[1][i].Name != "Entity")
					continue;

				Entity E;

				E = Entity.Make((string)Props[1][i].Value);
				if(E != null)
				{
					// World is set before LoadMapProperties and Deploy, and Add runs before
					// Deploy, which is the same order Make uses.
					E.World = this;
					E.LoadMapProperties(Props[i + 2]);
					Add(E);
					E.Deploy();
					E = null;
				}
				else
				{
					Log("Loading Map: failed to load Entity: " + (string)Props[1][i].Value);
				}
			}

			return true;
		}

		/// <summary>
		/// Writes every top-level entity, in Entities order, in the layout LoadMap reads. Each
		/// entity's properties are compared with a freshly made entity of the same type, so only
		/// values that differ from that type's defaults are stored.
		/// </summary>
		public void SaveMap(string MapName)
		{
			Property[][] Props;
			int i;

			Props = new Property[Entities.Count + 2][];
			Props[0] = MetaData;
			Props[1] = new Property[Entities.Count];

			for(i = 0; i < Entities.Count; ++i)
			{
				Props[1][i] = new Property{ Name = "Entity", Value = Entities[i].EntityType };
				// Entity.Make builds a throwaway instance here only so its defaults can be read.
				// It is neither added nor deployed.
				Props[i + 2] =  RemoveDefaultProperties(Entities[i].SaveMapProperties(), Entity.Make(Entities[i].EntityType).SaveMapProperties());
			}

			WorldMap.Save(MapName, Props);
		}


		/// <summary>
		/// Loads a map for editing rather than play. Make adds a DesignGroup to this world, its
		/// DesignMake creates each entity, and the group is returned. Returns null on the same
		/// row-count mismatch that makes LoadMap fail.
		/// </summary>
		public DesignGroup EditMap(string MapName)
		{
			Property[][] Props;
			DesignGroup EditGroup;
			int i;

			Props = WorldMap.Load(MapName);
			if(Props.Length != Props[1].Length + 2)
			{
				Log("Loading Map: Number of Entities and number of property lists did not match.");
				return null;
			}

			MetaData = Props[0];

			EditGroup = Make("DesignGroup") as DesignGroup;
			for(i = 0; i < Props[1].Length; ++i)
			{
				if(Props[1][i].Name != "Entity")
					continue;

				Entity E;

				E = EditGroup.DesignMake((string)Props[1][i].Value);
				if(E != null)
				{
					E.LoadMapProperties(Props[i + 2]);
					E.Deploy();
					E = null;
				}
				else
				{
					Log("Loading Map: failed to load Entity: " + (string)Props[1][i].Value);
				}
			}

			return EditGroup;
		}

		/// <summary>
		/// Uses the same layout as SaveMap, but the rows come from EditGroup.DesignEntities instead
		/// of Entities, so only the group's entities are written, together with the current
		/// MetaData.
		/// </summary>
		public void SaveEditedMap(string MapName, DesignGroup EditGroup)
		{
			Property[][] Props;
			int i;

			Props = new Property[EditGroup.DesignEntities.Count + 2][];
			Props[0] = MetaData;
			Props[1] = new Property[EditGroup.DesignEntities.Count];

			for(i = 0; i < EditGroup.DesignEntities.Count; ++i)
			{
				Props[1][i] = new Property{ Name = "Entity", Value = EditGroup.DesignEntities[i].EntityType };
				Props[i + 2] =  RemoveDefaultProperties(EditGroup.DesignEntities[i].SaveMapProperties(), Entity.Make(EditGroup.DesignEntities[i].EntityType).SaveMapProperties());
			}

			WorldMap.Save(MapName, Props);
		}

		/// <summary>
		/// Walks the two property lists in parallel and keeps only the entries of New whose Value
		/// differs from the default. Example: New {A=1, B=2} against Defaults {A=1, B=0} gives
		/// {B=2}. A length mismatch returns New unchanged. A name mismatch at one index logs and
		/// drops that entry.
		/// </summary>
		Property[] RemoveDefaultProperties(Property[] New, Property[] Defaults)
		{
			int i;
			List<Property> Values;

			if(New.Length != Defaults.Length)
			{
				Log("Loading map, removing default properties: New and Default lists not same size");
				return New;
			}

			Values = new List<Property>();

			for(i = 0; i < New.Length; ++i)
			{
				if(New[i].Name != Defaults[i].Name)
				{
					Log("Loading map, removing default properties: New and Default entries not in same order");
					continue;
				}

				// object.Equals copes with null Values and compares boxed values of the same type
				// by value.
				if(!object.Equals(New[i].Value, Defaults[i].Value))
					Values.Add(New[i]);
			}

			return Values.ToArray();
		}



		/// <summary>
		/// Inserts A before the first entity whose DrawOrder is strictly greater, so the list stays
		/// ascending and ties keep their arrival order. Example: orders [1, 3, 3, 5] plus a new 3
		/// put it at index 3, before the 5. Nothing checks for duplicates, so adding the same
		/// entity twice lists it twice.
		/// </summary>
		public void Add(Entity A)
		{
			for(int i = 0; i < Entities.Count; ++i)
			{
				if(A.DrawOrder < Entities[i].DrawOrder)
				{
					Entities.Insert(i, A);
					return;
				}
			}
			Entities.Add(A);
		}

		/// <summary>
		/// Removes the first occurrence of A, and does nothing when A is absent.
		/// </summary>
		public void RemoveChild(Entity A)
		{
			Entities.Remove(A);
		}

		/// <summary>
		/// Base teardown runs first, then every entity is destroyed, then the Universe link is
		/// dropped.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			Clear();
			Universe = null;
		}

		/// <summary>
		/// Destroy is called on a copy of the list, so an entity that leaves Entities while being
		/// destroyed cannot break the enumeration. The final Clear also drops any entities that
		/// stayed listed.
		/// </summary>
		public virtual void Clear()
		{
			List<Entity> Children = new List<Entity>();

			foreach(Entity E in Entities)
			{
				Children.Add(E);
			}
			foreach(Entity E in Children)
			{
				E.Destroy();
			}
			Entities.Clear();
			Children.Clear();
		}

		/// <summary>
		/// The snapshot lets entity updates create or remove entities without breaking the loop.
		/// Entities added during the frame wait until the next Update. Entities removed during the
		/// frame still get this frame's call. Collisions are then resolved on the updated
		/// positions.
		/// </summary>
		public override void Update(double DT)
		{
			if(Paused)
				return;

			Time += DT;

			List<Entity> Children = new List<Entity>();

			foreach(Entity E in Entities)
			{
				Children.Add(E);
			}

			foreach(Entity E in Children)
			{
				E.Update(DT);
			}

			CollisionTest(DT);
		}

		/// <summary>
		/// Splits the solid entities into movers and statics and ignores non-solid ones. It then
		/// tests each mover against the movers after it, and each mover against every static. For
		/// each mover A, the first colliding pair ends that inner loop, so A meets at most one
		/// mover contact and one static contact per frame. Statics are never tested against each
		/// other.
		/// </summary>
		private void CollisionTest(double DT)
		{
			List<Entity> Movers = new List<Entity>();
			List<Entity> Statics = new List<Entity>();

			foreach(Entity E in Entities)
			{
				if(!E.Static && E.Solid)
					Movers.Add(E);
				else if(E.Static && E.Solid)
					Statics.Add(E);

			}

			foreach(Entity A in Movers)
			{
				foreach(Entity B in Movers)
				{

					// Comparing list positions tests each unordered mover pair once and never
					// pairs an entity with itself.
					if(Movers.IndexOf(B) > Movers.IndexOf(A))
					{
                        if(A is Group || B is Group)
                        {
                            if(TestGroupCollision(A, B, DT))
                                break;
                        }
						else
						{
							Vector[] Result;

							Result = EntitiesCollide(A, B);
							if(Result != null)
							{
								// Result[3].X carries the depth. The other three entries are the
								// contact point, normal and tangent.
								if(Result.Length == 4)
									Collision(A, B, Result[0], Result[1], Result[2], Result[3].X, DT);
								else
                                    LogFile.Write("Didn't get 4 Collision Values");
								break;
							}
						}
					}
				}
			}
			foreach(Entity A in Movers)
			{
				foreach(Entity B in Statics)
				{
                    if(A is Group || B is Group)
                    {
                        if(TestGroupCollision(A, B, DT))
                            break;
                    }
					else
					{
						Vector[] Result;

						Result = EntitiesCollide(A, B);
						if(Result != null)
						{
							if(Result.Length == 4)
								Collision(A, B, Result[0], Result[1], Result[2], Result[3].X, DT);
							else
								LogFile.Write("Didn't get 4 Collision Values");
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Tests the outer bounding circles first. Then it expands each Group one level into its
        /// Children and tests every child pair with EntitiesCollide. The first colliding child pair
        /// ends the search and returns true, which stops CollisionTest's inner loop. Children that
        /// are themselves groups are tested as single entities.
        /// </summary>
        private bool TestGroupCollision(Entity A, Entity B, double DT)
        {
			if(A.SkipCollision(B) || B.SkipCollision(A) || A.Radius + B.Radius < Vector.Distance(B.Location, A.Location))
                return false;
			Entity[] AArray, BArray;
			int i, j;

			if(A is Group)
			{
				// Children is copied into an array, so the loops below read a fixed set even if
				// Collision changes the group.
				AArray = new Entity[(A as Group).Children.Count];
				(A as Group).Children.CopyTo(AArray);
			}
			else
			{
				AArray = new Entity[]{A};
			}

			if(B is Group)
			{
				BArray = new Entity[(B as Group).Children.Count];
				(B as Group).Children.CopyTo(BArray);
			}
			else
			{
				BArray = new Entity[]{B};
			}

			for(i = 0; i < AArray.Length; ++i)
			{
				for(j = 0; j < BArray.Length; ++j)
				{
					Vector[] Result;
					Result = EntitiesCollide(AArray[i], BArray[j]);
					if(Result != null)
					{
						if(Result.Length == 4)
							Collision(AArray[i], BArray[j], Result[0], Result[1], Result[2], Result[3].X, DT);
						else
							LogFile.Write("Didn't get 4 Collision Values");
						return true;
					}
				}
			}
			return false;
        }


        /// <summary>
        /// Overlap check used before a collision and again after velocity transfer. Non-solid
        /// pairs, skipped pairs, and pairs whose bounding circles do not meet are rejected;
        /// touching circles at equal distance still pass. A null Shape means a plain circle, so two
        /// circles that pass the radius test overlap outright.
        /// </summary>
        private static bool EntitiesOverlap(Entity A, Entity B)
        {
            if(!A.Solid || !B.Solid || A.SkipCollision(B) || B.SkipCollision(A) || A.Radius + B.Radius < Vector.Distance(B.Location, A.Location))
                return false;

            if(A.Shape == null && B.Shape == null)
                return true;
            else if(A.Shape == null)
				return CircleShapeOverlap(A.Location, A.Radius, B.Shape);
			else if(B.Shape == null)
				return CircleShapeOverlap(B.Location, B.Radius, A.Shape);
			else
				return ShapesOverlap(A.Shape, B.Shape);
        }

        /// <summary>
        /// Returns null for a non-overlapping pair. Otherwise it returns four vectors: contact
        /// point, normal, tangent, and a depth stored in the last vector's X, padded by 0.001. The
        /// circle helpers take the circle's location and radius, and the other entity's Shape
        /// vertices.
        /// </summary>
        private static Vector[] EntitiesCollide(Entity A, Entity B)
        {
			if(!EntitiesOverlap(A, B))
				return null;

			if(A.Shape == null && B.Shape == null)
            {
                // For circle against circle, the normal is returned pointing from B toward A, as in
                // the other cases, so pushing A out along it moves A away. Example: A at (0,0) with
                // r 2 and B at (3,0) with r 2 give radius points 2 and 1, a contact at 1.5, a
                // normal of (-1,0) and a depth of 1.
                Vector AOrigin = B.Location - A.Location;
                Vector AOriginN = AOrigin.Normalized;
                Vector AOriginT = AOriginN.Perp;
                Vector RadiusPointA = A.Location + AOriginN * A.Radius;
                Vector RadiusPointB = B.Location - AOriginN * B.Radius;
                Vector CofIntersect = (RadiusPointA + RadiusPointB) / 2;
                double Depth = (RadiusPointB - RadiusPointA).Magnitude;

				return new Vector[4]{CofIntersect, AOriginN * -1, AOriginT, new Vector(Depth + 0.001, 0)};
			}
			else if (A.Shape == null)
				return CircleShapeCollide(A.Location, A.Radius, B.Shape);
			else if (B.Shape == null)
				return ShapeCircleCollide(A.Shape, B.Location, B.Radius);
			else
				return ShapesCollide(A.Shape, B.Shape);
        }

		/// <summary>
		/// Builds the contact from the first two points where the circle crosses the polygon's
		/// edges. For each edge, the circle meets the edge's line at the foot of the perpendicular
		/// from its centre, plus or minus the half-chord sqrt(R² − d²) along the edge. A point
		/// counts only if it lies inside every other edge.
		/// </summary>
		private static Vector[] ShapeCircleCollide(Vector[] Shape, Vector Location, double Radius)
		{
			int i, j;
			Vector IntersectionA = Vector.Invalid;	//Holds legal intersections.
			Vector IntersectionB = Vector.Invalid;

			for(i = 0; i < Shape.Length; ++i)
			{
				// Edge i runs from vertex i to vertex j, and the last vertex wraps back to vertex
				// 0.
				if(i == Shape.Length - 1)
					j = 0;
				else
					j = i + 1;

				/*	This method does not work for exactly tangental circles.	*/

				Vector CircleEdge = Shape[j] - Shape[i];
				Vector CircleEdgeNormal = CircleEdge.Normalized;
				Vector CircleEdgePerp = CircleEdgeNormal.Perp;
				// FarDistance − CloseDistance is the signed distance d from the centre to the
				// edge's line. Example: R 2 and d 1.2 give a half-chord of 1.6.
				double CloseDistance = Vector.DotProduct(Location, CircleEdgePerp);
				double FarDistance = Vector.DotProduct(Shape[j], CircleEdgePerp);

				if(CloseDistance + Radius > FarDistance)
				{
					double IntersectionDistanceC = FarDistance - CloseDistance;
					double IntersectionDistanceP = System.Math.Sqrt(Radius*Radius - IntersectionDistanceC * IntersectionDistanceC);
					Vector I;


					I = Location + CircleEdgePerp * IntersectionDistanceC + CircleEdgeNormal * IntersectionDistanceP;
					if(PointInsideShape(I, Shape, i))
					{
						if(!IntersectionA.Valid) IntersectionA = I;
						else if(!IntersectionB.Valid) IntersectionB = I;
						else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
					}
					I = Location + CircleEdgePerp * IntersectionDistanceC - CircleEdgeNormal * IntersectionDistanceP;
					if(PointInsideShape(I, Shape, i))
					{
						if(!IntersectionA.Valid) IntersectionA = I;
						else if(!IntersectionB.Valid) IntersectionB = I;		//Is possible if circle trails into a vertex. No action needed.
						else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
					}
				}
			}

			// The normal is perpendicular to the chord between the two points and is flipped to
			// point from the circle centre toward the contact. Depth is how far the circle reaches
			// past the chord: R 2 with the centre 1.5 behind the chord gives 0.5.
			if(IntersectionA.Valid && IntersectionB.Valid)
			{
				Vector CofIntersect = new Vector((IntersectionA.X + IntersectionB.X)/2, (IntersectionA.Y + IntersectionB.Y)/2);
				Vector Edge = IntersectionB - IntersectionA;
				Vector EdgeN = Edge.Normalized;
				Vector CollisionN = EdgeN.Perp;

				if(Vector.DotProduct(CofIntersect - Location, CollisionN) < 0)					// N is negative if COI is farther from us than IC
					CollisionN *= -1;

				double Depth = Vector.DotProduct(Location, CollisionN) - Vector.DotProduct(CofIntersect, CollisionN) + Radius;

				return new Vector[4]{CofIntersect, CollisionN, EdgeN, new Vector(Depth + 0.001, 0)};
			}
			else
			{
				// With fewer than two points the result is null, so no contact is resolved for
				// this pair this frame.
				if(IntersectionA.Valid)
					LogFile.Write("[Collision Detection] ShapeAndCircleCollide found only one intersection. This should not happen.");
				LogFile.Write("[Collision Detection] ShapeAndCircleCollide did not find any intersections. Possible shape-within-a-shape event");
				return null;
			}
		}

		/// <summary>
		/// Runs the same edge sweep as ShapeCircleCollide, for the case where the circle is entity
		/// A. Here the normal is flipped to point from the contact back toward the circle centre,
		/// and the depth formula is mirrored so it stays positive for that direction.
		/// </summary>
		private static Vector[] CircleShapeCollide(Vector Location, double Radius, Vector[] Shape)
		{
			int i, j;
			Vector IntersectionA = Vector.Invalid;	//Holds legal intersections.
			Vector IntersectionB = Vector.Invalid;

			for(i = 0; i < Shape.Length; ++i)
			{
				if(i == Shape.Length - 1)
					j = 0;
				else
					j = i + 1;

				/*	This method does not work for exactly tangental circles.	*/

				Vector CircleEdge = Shape[j] - Shape[i];
				Vector CircleEdgeNormal = CircleEdge.Normalized;
				Vector CircleEdgePerp = CircleEdgeNormal.Perp;
				double CloseDistance = Vector.DotProduct(Location, CircleEdgePerp);
				double FarDistance = Vector.DotProduct(Shape[j], CircleEdgePerp);

				if(CloseDistance + Radius > FarDistance)
				{
					double IntersectionDistanceC = FarDistance - CloseDistance;
					double IntersectionDistanceP = System.Math.Sqrt(Radius*Radius - IntersectionDistanceC * IntersectionDistanceC);
					Vector I;


					I = Location + CircleEdgePerp * IntersectionDistanceC + CircleEdgeNormal * IntersectionDistanceP;
					if(PointInsideShape(I, Shape, i))
					{
						if(!IntersectionA.Valid) IntersectionA = I;
						else if(!IntersectionB.Valid) IntersectionB = I;
						else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
					}
					I = Location + CircleEdgePerp * IntersectionDistanceC - CircleEdgeNormal * IntersectionDistanceP;
					if(PointInsideShape(I, Shape, i))
					{
						if(!IntersectionA.Valid) IntersectionA = I;
						else if(!IntersectionB.Valid) IntersectionB = I;		//Is possible if circle trails into a vertex. No action needed.
						else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
					}
				}
			}

			if(IntersectionA.Valid && IntersectionB.Valid)
			{
				Vector CofIntersect = new Vector((IntersectionA.X + IntersectionB.X)/2, (IntersectionA.Y + IntersectionB.Y)/2);
				Vector Edge = IntersectionB - IntersectionA;
				Vector EdgeN = Edge.Normalized;
				Vector CollisionN = EdgeN.Perp;

				if(Vector.DotProduct(CofIntersect - Location, CollisionN) > 0)
					CollisionN *= -1;

				double Depth = Vector.DotProduct(CofIntersect, CollisionN) - Vector.DotProduct(Location, CollisionN) + Radius;

				return new Vector[4]{CofIntersect, CollisionN, EdgeN, new Vector(Depth + 0.001, 0)};
			}
			else
			{
				if(IntersectionA.Valid)
					LogFile.Write("[Collision Detection] ShapeAndCircleCollide found only one intersection. This should not happen.");
				LogFile.Write("[Collision Detection] ShapeAndCircleCollide did not find any intersections. Possible shape-within-a-shape event");
				return null;
			}
		}


		/// <summary>
		/// Collects the crossings between every edge of ShapeA and every edge of ShapeB, and the
		/// first two define the contact. Edges that share an endpoint count as no crossing.
		/// </summary>
		private static Vector[] ShapesCollide(Vector[] ShapeA, Vector[] ShapeB)
		{
			int i, j, k, l;
			Vector IntersectionA = Vector.Invalid;	//Holds legal intersections.
			Vector IntersectionB = Vector.Invalid;

			for(i = 0; i < ShapeA.Length; ++i)
			{
				if(i == ShapeA.Length-1)
					j = 0;
				else
					j = i + 1;

				for(k = 0; k < ShapeB.Length; ++k)
				{

					if(k == ShapeB.Length - 1)
						l = 0;
					else
						l = k + 1;

					Vector I = IntersectionLS(ShapeA[i], ShapeA[j], ShapeB[k], ShapeB[l]);

					if(I.Valid)
					{
						if(!IntersectionA.Valid) IntersectionA = I;
						else if(!IntersectionB.Valid) IntersectionB = I;
						else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
					}
				}
			}

			// The normal is perpendicular to the line joining the two crossings and points from
			// the contact toward ShapeA's vertex average. Depth is the deepest vertex of either
			// shape that lies inside the other, measured along the normal from that line. It stays
			// 0 when no vertex is inside.
			if(IntersectionA.Valid && IntersectionB.Valid)
			{
				Vector CofIntersect = new Vector((IntersectionA.X + IntersectionB.X)/2, (IntersectionA.Y + IntersectionB.Y)/2);
				Vector IASide = IntersectionB - IntersectionA;
				Vector IASideN = IASide.Normalized;
				Vector CollisionN = IASideN.Perp;
				Vector ShapeACenter = CenterOfShape(ShapeA);

				if(Vector.DotProduct(CofIntersect - ShapeACenter, CollisionN) > 0)
					CollisionN *= -1;

				double IntersectionPlane = Vector.DotProduct(CofIntersect, CollisionN);
				double Depth = 0;

				for(i = 0; i < ShapeA.Length; ++i)
				{
					if(PointInsideShape(ShapeA[i], ShapeB, -1))
					{
						double D = IntersectionPlane - Vector.DotProduct(ShapeA[i], CollisionN);
						if(D > Depth)
							Depth = D;
					}
				}

				for(i = 0; i < ShapeB.Length; ++i)
				{
					if(PointInsideShape(ShapeB[i], ShapeA, -1))
					{
						double D = Vector.DotProduct(ShapeB[i], CollisionN) - IntersectionPlane;
						if(D > Depth)
							Depth = D;
					}
				}

				return new Vector[4]{CofIntersect, CollisionN, IASideN, new Vector(Depth + 0.001, 0)};
			}
			if(IntersectionA.Valid)
				LogFile.Write("[Collision Detection] ShapesCollide found only one intersection. This should not happen.");
			return null;
		}

		/// <summary>
		/// Returns the crossing point of segments Aa–Ab and Ba–Bb, or Vector.Invalid for a shared
		/// endpoint or near-parallel segments. Cb is the fraction along A and Ca the fraction along
		/// B, and both must lie in [0, 1]. Example: (0,0)–(2,0) against (1,−1)–(1,1) gives Denom 4,
		/// Ca = Cb = 0.5 and the point (1,0).
		/// </summary>
		public static Vector IntersectionLS(Vector Aa, Vector Ab, Vector Ba, Vector Bb)
		{
			double Ca, Cb, Denom;

			if(Aa == Ba || Aa == Bb || Ab == Ba || Ab == Bb)
				return Vector.Invalid;

			Denom = (Bb.Y - Ba.Y)*(Ab.X - Aa.X) - (Bb.X - Ba.X)*(Ab.Y - Aa.Y);

			if(System.Math.Abs(Denom) < 0.00001)
				return Vector.Invalid;

			Ca = ((Ab.X - Aa.X)*(Aa.Y - Ba.Y) - (Ab.Y - Aa.Y)*(Aa.X - Ba.X))/Denom;
			Cb = ((Aa.Y - Ba.Y)*(Bb.X - Ba.X) - (Aa.X - Ba.X)*(Bb.Y - Ba.Y))/Denom;

			if(Ca >= 0 && Ca <= 1 && Cb >= 0 && Cb <= 1)
				return new Vector(Aa.X + Cb*(Ab.X - Aa.X), Aa.Y + Cb*(Ab.Y - Aa.Y));
			else
				return Vector.Invalid;
		}


		/// <summary>
		/// True when any vertex of either shape lies strictly inside the other.
		/// </summary>
		private static bool ShapesOverlap(Vector[] ShapeA, Vector[] ShapeB)
		{
			int i;

			for(i = 0; i < ShapeB.Length; ++i)
				if(PointInsideShape(ShapeB[i], ShapeA, -1))
					return true;
			for(i = 0; i < ShapeA.Length; ++i)
				if(PointInsideShape(ShapeA[i], ShapeB, -1))
					return true;

			return false;
		}

		/// <summary>
		/// True only when the circle reaches into the inner side of every edge. The first edge the
		/// circle stays wholly outside returns false.
		/// </summary>
		private static bool CircleShapeOverlap(Vector Location, double Radius, Vector[] Shape)
		{
			int i;

			for(i = 0; i < Shape.Length; ++i)
			{
				int j;

				if(i == Shape.Length - 1)
					j = 0;
				else
					j = i + 1;

				if(!CircleInsideLine(Location, Radius, Shape[i], Shape[j]))
					return false;
			}

			return true;
		}

		private static bool CircleInsideLine(Vector Location, double Radius, Vector LineB1, Vector LineB2)
		{
			Vector Normal;

			// The Perp is normalized so that the Radius comparison is in world units.
			Normal = (LineB2-LineB1).Normalized.Perp;

			return Vector.DotProduct(Location, Normal) + Radius > Vector.DotProduct(LineB1, Normal);
		}

		/// <summary>
		/// A point is inside when it is strictly on the inner side of every edge, which describes a
		/// convex shape with one consistent winding. Skip names one edge index to ignore, and −1
		/// ignores none.
		/// </summary>
		private static bool PointInsideShape(Vector Point, Vector[] Shape, int Skip)
		{
			for(int i = 0; i < Shape.Length; ++i)
			{
				int j;

				if(i == Skip)
					continue;

				if(i == Shape.Length - 1)
					j = 0;
				else
					j = i + 1;

				if(!PointInsideLine(Point, Shape[i], Shape[j]))
					return false;
			}
			return true;
		}

		private static bool PointInsideLine(Vector PointA, Vector LineB1, Vector LineB2)
		{
			Vector Normal;

			// The Perp is left unnormalized because only the comparison's outcome matters. Points
			// exactly on the line count as outside.
			Normal = (LineB2-LineB1).Perp;
			return Vector.DotProduct(PointA, Normal) > Vector.DotProduct(LineB1, Normal);
		}

		/// <summary>
		/// Plain average of the vertices, used only to orient the normal in ShapesCollide.
		/// </summary>
		private static Vector CenterOfShape(Vector[] Shape)
		{
			Vector Sum = Vector.Empty;
			for(int i = 0; i < Shape.Length; ++i)
				Sum += Shape[i];
			return Sum/Shape.Length;
		}

		/// <summary>
		/// Velocity changes go to the root of each parent chain, while the Collision hooks go to
		/// the entities that touched. If A is static the contact is only logged. If B is static or
		/// NoBounce, only A bounces. If A is NoBounce and B can move, only B bounces. Otherwise
		/// both share the impulse.
		/// </summary>
		private void Collision(Entity A, Entity B, Vector PointOfImpact, Vector CollisionNormal, Vector CollisionTangent, double CollisionDepth, double DT)
		{
			Entity TrueA = A, TrueB = B;

            while(A.Parent != null) {A = A.Parent;}
            while(B.Parent != null) {B = B.Parent;}

			if(A.Static)
				Log("Collision Entity A was static, this should not happen");
			else if (B.Static || B.NoBounce)
				TransferVelocityStatic(A, B, PointOfImpact, CollisionNormal, CollisionTangent, CollisionDepth);
			else if (A.NoBounce)
				// The normal points toward A, so it is flipped to push B away.
				TransferVelocityStatic(B, A, PointOfImpact, CollisionNormal * -1, CollisionTangent, CollisionDepth);
			else
				TransferVelocity(A, B, PointOfImpact, CollisionNormal, CollisionTangent, CollisionDepth);

			// Both sides are notified in every case, including the logged static-A case.
			TrueA.Collision(TrueB, 0, DT, PointOfImpact, Vector.Empty);
			TrueB.Collision(TrueA, 0, DT, PointOfImpact, Vector.Empty);
		}

		/// <summary>
		/// Splits each contact velocity into normal and tangent parts and resolves a
		/// one-dimensional collision along the normal, using the mean elasticity. Tangent parts are
		/// kept, and spin is then recomputed from the lever arm. Positions are left as they are,
		/// and a pair that still overlaps afterwards is only logged.
		/// </summary>
		private void TransferVelocity(Entity A, Entity B, Vector POI, Vector SN, Vector ST, double Depth)
		{
			Vector DistOfA = POI - A.Location;						//Distance (for TORQUE)
			Vector DistOfB = POI - B.Location;						//Distance (for TORQUE)
			Vector AVel = A.Velocity + (DistOfA.Normalized + 0.5 * System.Math.PI) * (A.Spin * DistOfA.Magnitude);
			Vector BVel = B.Velocity + (DistOfB.Normalized + 0.5 * System.Math.PI) * (B.Spin * DistOfB.Magnitude);
			double AN = Vector.DotProduct(SN, AVel);			//Velocity along N
			double BN = Vector.DotProduct(SN, BVel);			//Velocity along N
			double AT = Vector.DotProduct(ST, AVel);			//Velocty along P
			double BT = Vector.DotProduct(ST, BVel);			//Velocty along P
			double Elasticity = (A.Elasticity + B.Elasticity)/2;
			// Example: equal masses, AN 2, BN 0 and elasticity 1 give ANF 0 and BNF 2. Elasticity
			// 0 gives 1 for both.
			double ANF = (Elasticity*B.Mass*(BN - AN) + A.Mass*AN + B.Mass*BN)/(A.Mass+B.Mass);
			double BNF = (Elasticity*A.Mass*(AN - BN) + A.Mass*AN + B.Mass*BN)/(A.Mass+B.Mass);

			A.Velocity = SN * ANF + ST * AT;
			B.Velocity = SN * BNF + ST * BT;

			// Spin is the lever arm crossed with the new velocity, divided by mass, so it replaces
			// the old spin rather than adding to it.
			A.Spin = (DistOfA.X*A.Velocity.Y - DistOfA.Y * A.Velocity.X)/A.Mass;
			B.Spin = (DistOfB.X*B.Velocity.Y - DistOfB.Y * B.Velocity.X)/B.Mass;
			if(EntitiesOverlap(A, B))
            {
                Log("Entities still overlapping after transfer - " + A.EntityType + " / " + B.EntityType);
            }
		}

		/// <summary>
		/// Bounces only Mover: its normal velocity is reversed and scaled by the mean elasticity,
		/// and its tangent velocity is kept. Example: a normal speed of −3 with elasticity 0.5
		/// becomes 1.5. Nonmover is left unchanged.
		/// </summary>
		private void TransferVelocityStatic(Entity Mover, Entity Nonmover, Vector POI, Vector SN, Vector ST, double Depth)
		{
			Vector DistOfMover = POI - Mover.Location;                                              //Distance (for TORQUE)
            Vector MoverVel = Mover.Velocity + (DistOfMover.Normalized + 0.5 * System.Math.PI) * (Mover.Spin * DistOfMover.Magnitude);

			double MoversN = Vector.DotProduct(SN, MoverVel);			//Velocity along N
			double MoversT = Vector.DotProduct(ST, MoverVel);			//Velocty along P

            double Elasticity = (Mover.Elasticity + Nonmover.Elasticity)/2;
			double NewVelN = Elasticity * -MoversN;

            Mover.Velocity = SN * NewVelN + ST * MoversT;
            Mover.Spin = (DistOfMover.X*Mover.Velocity.Y - DistOfMover.Y * Mover.Velocity.X)/Mover.Mass;

                // Moving Mover by Depth, which includes the 0.001 pad, places it just clear along
                // SN.
                Mover.Location += SN * (Depth);
            if(EntitiesOverlap(Mover, Nonmover))
            {
                Log("Entities still overlapping after transfer (static) - " + Mover.EntityType + " / " + Nonmover.EntityType);
            }
		}


		/// <summary>
		/// Returns the hit nearest Start among solid top-level entities, descending into groups.
		/// When nothing is hit, HitEntity stays null and HitLocation stays Invalid. Sender is
		/// consulted for exclusions, so it must not be null.
		/// </summary>
		public void TraceLine(Vector Start, Vector End, Entity Sender, out Entity HitEntity, out Vector HitLocation)
		{
			HitEntity = null;
			HitLocation = Vector.Invalid;
			double HitDist = Double.PositiveInfinity;

			foreach(Entity E in Entities)
			{
				if(E.Solid)
				{
					Entity HitEnt;
					Vector HitLoc;

					TraceLineGroup(Start, End, E, Sender, out HitEnt, out HitLoc);
					if(HitEnt != null && Vector.Distance(HitLoc, Start) < HitDist)
					{
						HitDist = Vector.Distance(HitLoc, Start);
						HitEntity = HitEnt;
						HitLocation = HitLoc;
					}
				}
			}
		}

		/// <summary>
		/// Skips entities that Sender excludes and those whose bounding circle the segment misses.
		/// A Group recurses into its children and keeps the nearest hit; any other entity is tested
		/// directly as a circle or polygon. Children are tested without checking Solid.
		/// </summary>
		void TraceLineGroup(Vector Start, Vector End, Entity B, Entity Sender, out Entity HitEntity, out Vector HitLocation)
		{
			HitEntity = null;
			HitLocation = Vector.Invalid;

			if(Sender.TraceLineException(B))
				return;

			if(TraceLineEntityInRange(Start, End, B.Location, B.Radius))
			{
				if(B is Group)
				{
					double HitDist = Double.PositiveInfinity;
					foreach(Entity E in (B as Group).Children)
					{
						Entity HitEnt;
						Vector HitLoc;

						TraceLineGroup(Start, End, E, Sender, out HitEnt, out HitLoc);
						if(HitEnt != null && Vector.Distance(HitLoc, Start) < HitDist)
						{
							HitDist = Vector.Distance(HitLoc, Start);
							HitEntity = HitEnt;
							HitLocation = HitLoc;
						}
					}
				}
				else
					if(B.Shape == null)
					{
						Vector SectLoc;

						SectLoc = TraceLineAgainstCircle(Start, End, B.Location, B.Radius);
						if(SectLoc.Valid)
						{
							HitEntity = B;
							HitLocation = SectLoc;
							return;
						}
					}
					else
					{
						Vector SectLoc;

						SectLoc = TraceLineAgainstShape(Start, End, B.Shape);
						if(SectLoc.Valid)
						{
							HitEntity = B;
							HitLocation = SectLoc;
						}
					}
			}
		}

		/// <summary>
		/// Quick range check before exact tracing. C is the fraction along the segment of the
		/// line's closest point to P. The X and Y comparisons accept that point only when it lies
		/// strictly between the endpoints, so a vertical segment is still handled by the Y tests.
		/// </summary>
		static bool TraceLineEntityInRange(Vector Start, Vector End, Vector P, double R)
		{
			//Is an endpoint inside the object?
			if(Vector.Distance(Start, P) < R || Vector.Distance(End, P) < R)
			{
				return true;
			}

			Vector LVect = End-Start;
			Vector PVect = P - Start;

			double LVectDotPVect	= Vector.DotProduct(PVect, LVect);
			double LVectDotLVect	= Vector.DotProduct(LVect, LVect);
			double C 				= LVectDotPVect/LVectDotLVect;
			Vector CPos			 = Start + LVect * C;

			if(Vector.Distance(CPos, P) < R)
			{
				//Is the point on the line segment?
				if(Start.X < End.X && Start.X < CPos.X && CPos.X < End.X)
					return true;
				else if(End.X < Start.X && End.X < CPos.X && CPos.X < Start.X)
					return true;
				else if(Start.Y < End.Y && Start.Y < CPos.Y && CPos.Y < End.Y)
					return true;
				else if(End.Y < Start.Y && End.Y < CPos.Y && CPos.Y < Start.Y)
					return true;

				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns Start when Start is already inside. Otherwise it steps from the line's closest
		/// point back toward Start by the half-chord. Example: Start (0,0), End (10,0) and a circle
		/// at (5,0) with R 2 give C 0.5, a closest point of (5,0) and an entry at (3,0). Its caller
		/// runs TraceLineEntityInRange first.
		/// </summary>
		static Vector TraceLineAgainstCircle(Vector Start, Vector End, Vector P, double R)
		{
			//Is an endpoint inside the object?
			if(Vector.Distance(Start, P) < R)
			{
				return Start;
			}

			Vector LVect = End-Start;
			Vector PVect = P - Start;

			double LVectDotPVect	= Vector.DotProduct(PVect, LVect);
			double LVectDotLVect	= Vector.DotProduct(LVect, LVect);
			double C 				= LVectDotPVect/LVectDotLVect;
			Vector CPos				= Start + LVect * C;

			double NVect = Vector.Distance(P, CPos);
			Vector Result = CPos + (Start - End).Normalized * System.Math.Sqrt(R*R - NVect*NVect);

			return Result;
		}

		/// <summary>
		/// Tests the segment against each edge, with the last vertex wrapping back to the first.
		/// Returns Invalid when no edge is crossed.
		/// </summary>
		static Vector TraceLineAgainstShape(Vector Start, Vector End, Vector[] Shape)
		{			//Looks for the intersection nearest to Start
			double SectionDist = Double.PositiveInfinity;
			Vector Section = Vector.Invalid;

			for(int i = 0; i < Shape.Length; ++i)
			{
				int j;
				if(i == Shape.Length - 1)
					j = 0;
				else
					j = i + 1;

				Vector I = IntersectionLS(Start, End, Shape[i], Shape[j]);
				if(I.Valid && Vector.Distance(I, Start) < SectionDist)
				{
					Section = I;
					SectionDist = Vector.Distance(I, Start);
				}
			}

			return Section;
		}
	}
}
