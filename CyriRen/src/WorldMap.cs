using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CyriRen
{
    /// <summary>
    /// Reads and writes map files: plain tab-delimited text holding the layout that World.LoadMap
    /// and World.SaveMap use.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A property is one line of three parts separated by tabs: its name, the type of its value
    /// and the value. The types are string, bool (True or False), double, float, int, Vector
    /// ("x,y"), Angle (radians), Size ("x,y", or one number for both) and Texture (its name).
    /// Numbers are written with a '.' decimal point whatever the locale. A string value cannot
    /// hold a line break.
    /// </para>
    /// <para>
    /// The property lines at the top of the file, before any header line, are the map's metadata
    /// (Props[0]). A header line "[Entity]", a tab and a type name starts an entry (Props[1][i]),
    /// and the property lines after it, up to the next header line, are that entry's properties
    /// (Props[i + 2]). Empty lines are skipped. For example:
    /// </para>
    /// <code>
    /// Title	string	Alpha 11-10
    ///
    /// [Entity]	PlayerStart
    /// Location	Vector	0,-20
    ///
    /// [Entity]	BlasterTurret
    /// Location	Vector	12.5,4
    /// Rotation	Angle	1.5708
    /// Health	double	8
    /// </code>
    /// </remarks>
    internal static class WorldMap
    {
        /// <summary>
        /// Reads a map file. A missing file is logged and read as an empty map; a line that cannot
        /// be read is logged and skipped.
        /// </summary>
        public static Property[][] Load(string MapName)
        {
            List<Property> Entries = new List<Property>();
            // Lists[0] is the metadata; Lists[i + 1] belongs to Entries[i].
            List<List<Property>> Lists = new List<List<Property>>();
            Lists.Add(new List<Property>());

            if (!File.Exists(MapName))
            {
                LogFile.Write("[WorldMap] Loading map: file " + MapName + " does not exist.");
                return new Property[][] { new Property[0], new Property[0] };
            }

            StreamReader InputStream = new StreamReader(MapName);
            string Input;
            while ((Input = InputStream.ReadLine()) != null)
            {
                if (Input == "")
                    continue;
                // At most three parts, so a string value may itself hold tabs.
                string[] Parts = Input.Split(new char[] { '\t' }, 3);
                if (Input.StartsWith("["))
                {
                    Entries.Add(new Property(Parts[0].TrimStart('[').TrimEnd(']'), Parts.Length > 1 ? Parts[1] : string.Empty));
                    Lists.Add(new List<Property>());
                    continue;
                }
                if (Parts.Length < 2)
                {
                    LogFile.Write("[WorldMap] Loading map " + MapName + ": line without a type: " + Input);
                    continue;
                }
                try
                {
                    object Value = Parse(Parts[1], Parts.Length > 2 ? Parts[2] : string.Empty);
                    if (Value == null)
                        LogFile.Write("[WorldMap] Loading map " + MapName + ": unknown type " + Parts[1] + " of property " + Parts[0]);
                    else
                        Lists[Lists.Count - 1].Add(new Property(Parts[0], Value));
                }
                catch (Exception E)
                {
                    LogFile.Write("[WorldMap] Loading map " + MapName + ": could not read property " + Parts[0] + ": " + E.Message);
                }
            }
            InputStream.Close();

            Property[][] Props = new Property[Entries.Count + 2][];
            Props[0] = Lists[0].ToArray();
            Props[1] = Entries.ToArray();
            for (int i = 0; i < Entries.Count; i++)
                Props[i + 2] = Lists[i + 1].ToArray();
            return Props;
        }

        /// <summary>
        /// Writes a map file, replacing any file of that name. A property whose value is not of
        /// one of the map's types is logged and left out.
        /// </summary>
        public static void Save(string MapName, Property[][] Props)
        {
            StreamWriter OutputStream = new StreamWriter(MapName);
            WriteProperties(OutputStream, Props[0]);
            for (int i = 0; i < Props[1].Length; i++)
            {
                OutputStream.WriteLine("");
                OutputStream.WriteLine("[" + Props[1][i].Name + "]\t" + Props[1][i].StringValue);
                WriteProperties(OutputStream, Props[i + 2]);
            }
            OutputStream.Close();
        }

        private static void WriteProperties(StreamWriter OutputStream, Property[] List)
        {
            foreach (Property P in List)
            {
                string Type, Text;
                if (!Format(P.Value, out Type, out Text))
                {
                    LogFile.Write("[WorldMap] Saving map: property " + P.Name + " has a value that a map cannot hold.");
                    continue;
                }
                OutputStream.WriteLine(P.Name + "\t" + Type + "\t" + Text);
            }
        }

        /// <summary>
        /// Gives the type and the text of a value; false if the value is of none of the map's types.
        /// </summary>
        private static bool Format(object Value, out string Type, out string Text)
        {
            CultureInfo Inv = CultureInfo.InvariantCulture;
            Type = Text = null;
            // "R" writes the shortest text that reads back as the same number.
            if (Value is string) { Type = "string"; Text = (string)Value; }
            else if (Value is bool) { Type = "bool"; Text = Value.ToString(); }
            else if (Value is double) { Type = "double"; Text = ((double)Value).ToString("R", Inv); }
            else if (Value is float) { Type = "float"; Text = ((float)Value).ToString("R", Inv); }
            else if (Value is int) { Type = "int"; Text = ((int)Value).ToString(Inv); }
            else if (Value is Vector) { Type = "Vector"; Text = ((Vector)Value).X.ToString("R", Inv) + "," + ((Vector)Value).Y.ToString("R", Inv); }
            else if (Value is Angle) { Type = "Angle"; Text = ((Angle)Value).A.ToString("R", Inv); }
            else if (Value is Size) { Type = "Size"; Text = ((Size)Value).X.ToString("R", Inv) + "," + ((Size)Value).Y.ToString("R", Inv); }
            else if (Value is Texture) { Type = "Texture"; Text = ((Texture)Value).ToString(); }
            return Type != null;
        }

        /// <summary>
        /// Reads a value of the named type (in any case); null for an unknown type. Throws when the
        /// text is not a value of that type.
        /// </summary>
        private static object Parse(string Type, string Text)
        {
            CultureInfo Inv = CultureInfo.InvariantCulture;
            switch (Type.ToLower())
            {
                case "string":
                    return Text;
                case "bool":
                    return bool.Parse(Text);
                case "double":
                    return double.Parse(Text, Inv);
                case "float":
                    return float.Parse(Text, Inv);
                case "int":
                    return int.Parse(Text, Inv);
                case "vector":
                    {
                        string[] N = Text.Split(',');
                        if (N.Length != 2)
                            throw new FormatException("a Vector needs two numbers");
                        return new Vector(double.Parse(N[0], Inv), double.Parse(N[1], Inv));
                    }
                case "angle":
                    return new Angle(double.Parse(Text, Inv));
                case "size":
                    {
                        string[] N = Text.Split(',');
                        if (N.Length == 1)
                            return new Size(double.Parse(N[0], Inv));
                        if (N.Length != 2)
                            throw new FormatException("a Size needs one or two numbers");
                        return new Size(double.Parse(N[0], Inv), double.Parse(N[1], Inv));
                    }
                case "texture":
                    return new Texture(Text);
                default:
                    return null;
            }
        }
    }
}
