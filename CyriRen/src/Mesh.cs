/*
 * Builds a named mesh handle and encodes a polygon outline as an in-memory mesh Resource.
 * Equality, hashing and string conversion all go through Name alone. FromShape writes a header,
 * the vertex count, then every vertex once in a zig-zag order.
 */
using System;
using System.IO;
namespace CyriRen {
	public struct Mesh {
		internal string Name;
		internal int Index;
		internal int Length;
		internal byte ReloadCheck;

		public Mesh(string _Name) {
			Index = -1;
			Length = 0;
			ReloadCheck = 0;
			if (_Name == null) {
				LogFile.Write("[Mesh] new mesh was given null name");
				Name = string.Empty;
			} else {
				if (_Name == string.Empty)
					Name = string.Empty;
				else
					Name = _Name;
			}
		}

		public static implicit operator string (Mesh _Mesh) { return _Mesh.ToString(); }
		public static implicit operator Mesh (string _Name) { return new Mesh(_Name); }
		/// <summary>
		/// Only names are compared, so meshes that differ in Index, Length or ReloadCheck but share
		/// a name are equal; this agrees with GetHashCode.
		/// </summary>
		public static bool operator == (Mesh M1, Mesh M2) { return M1.ToString() == M2.ToString(); }
		public static bool operator != (Mesh M1, Mesh M2) { return M1.ToString() != M2.ToString(); }

		public override bool Equals(object o) {
			if (o == null || GetType() != o.GetType())
				return false;
			return (Mesh)o == this;
		}
		public override int GetHashCode() { return Name == null ? 0 : Name.GetHashCode(); }
		public override string ToString() { return Name; }

		public bool Valid { get { return Name != null && Name != string.Empty; } }
		public static Resource FromShape(Vector[] Shape) {
			// Fewer than three vertices yields a Resource with null Data and Unknown type, not an
			// exception.
			if (Shape.Length < 3) {
				LogFile.Write("[Mesh] From Shape: Shape had less than 3 vertices.");
				return new Resource() { Data = null, Type = ResourceKind.Unknown };
			}
			
			MemoryStream ms = new MemoryStream();
			BinaryWriter msw = new BinaryWriter(ms);
			msw.Write(new char[] { 'π', '3' });
			msw.Write(ResourceKind.Mesh);
			msw.Write((byte)1);
			msw.Write(Shape.Length);
			// Each vertex is five floats: X, Y, a fixed 0.5, then X and Y again.
			msw.Write((float)Shape[0].X);
			msw.Write((float)Shape[0].Y);
			msw.Write(0.5f);
			msw.Write((float)Shape[0].X);
			msw.Write((float)Shape[0].Y);
			// After the first vertex, the loop takes vertices alternately from the front and the
			// back, so each appears once: four vertices give 0, 1, 3, 2, and five give 0, 1, 4, 2,
			// 3.
			for (int i = 1; 2*i <= Shape.Length; ++i) {
				msw.Write((float)Shape[i].X);
				msw.Write((float)Shape[i].Y);
				msw.Write(0.5f);
				msw.Write((float)Shape[i].X);
				msw.Write((float)Shape[i].Y);
				// With an even count, the front side reaches the middle vertex; the break keeps it
				// from being written a second time from the back.
				if (2*i == Shape.Length)
					break;
				msw.Write((float)Shape[Shape.Length-i].X);
				msw.Write((float)Shape[Shape.Length-i].Y);
				msw.Write(0.5f);
				msw.Write((float)Shape[Shape.Length-i].X);
				msw.Write((float)Shape[Shape.Length-i].Y);
			}
			
			// Rewinds the stream so readers of Data start at the header.
			ms.Seek(0, System.IO.SeekOrigin.Begin);
			return new Resource() { Type = ResourceKind.Mesh, Data = ms };
		}
	}
}
