/*
 * Holds an INI-style settings file in memory as parallel arrays: Groups names each bracketed
 * section, and Settings holds that section's name and value properties at the same index. Init
 * must run first to load the file named after the executable. After that, GetSetting and
 * GetSettingList read the arrays, while ChangeSetting and ChangeSettingList edit them and set a
 * Changed flag. Close rewrites the file from memory only when that flag is set, and NewDefault
 * writes raw lines straight to the file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

namespace CyriRen
{
    /// <summary>
    /// Static class to handle storage of settings in a uniform manner.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Caches changes and saves them to the settings file.
    /// </para>
    /// </remarks>
    public static class SettingsFile
    {
        #region Instance Variables
        /// <summary>
        /// Set by every call to ChangeSetting or ChangeSettingList, even one that stores the same
        /// value or is rejected. Close checks it.
        /// </summary>
        private static bool Changed = false;
        /// <summary>
        /// Groups[i] and Settings[i] describe the same section, and both stay null until Init runs.
        /// </summary>
        private static string[] Groups;
        private static Property[][] Settings;
        #endregion
        #region Static Methods
        internal static bool Init()
        {
            if (!File.Exists(GetName()))
            {
                Groups = new string[0];
                Settings = new Property[0][];
                return false;
            }
            StreamReader InputStream = new StreamReader(GetName());
            List<string> GroupList = new List<string>();
            List<Property[]> TempSettingsList = new List<Property[]>();
            List<Property> CurrentSettings = new List<Property>();
            string Input;
            while ((Input = InputStream.ReadLine()) != null)
            {
                if (Input == "")
                    continue;
                // A section line loses its first and last characters, so [Video] becomes Video.
                // Settings above the first section line stay in CurrentSettings and end up in the
                // first section.
                if (Input.StartsWith("["))
                {
                    if (GroupList.Count > 0)
                    {
                        TempSettingsList.Add(CurrentSettings.ToArray());
                        CurrentSettings.Clear();
                    }
                    GroupList.Add(Input.Substring(1, Input.Length - 2));
                    continue;
                }
                string[] Parts = Input.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // A line without a tab is stored under an empty name, and Close writes it back the
                // same way. A name followed by a tab alone is a setting with an empty value.
                if (Parts.Length == 1 && !Input.EndsWith("\t"))
                    CurrentSettings.Add(new Property(string.Empty, Parts[0]));
                else
                    CurrentSettings.Add(new Property(Parts[0], Parts.Length > 1 ? Parts[1] : string.Empty));
            }
            // The last group's settings are added even when there are none, so Groups and
            // Settings stay the same length.
            if (GroupList.Count > TempSettingsList.Count)
            {
                TempSettingsList.Add(CurrentSettings.ToArray());
                CurrentSettings.Clear();
            }
            Groups = GroupList.ToArray();
            Settings = TempSettingsList.ToArray();
            InputStream.Close();
            return true;
        }
        /// <summary>
        /// Searches every group with that name, in order, and returns the first matching setting's
        /// value. Otherwise it returns an empty string, so a missing setting looks the same as an
        /// empty one.
        /// </summary>
        public static string GetSetting(string Group, string Setting)
        {
            for (int i = 0; i < Groups.Length; i++)
                if (Groups[i] == Group)
                {
                    for (int j = 0; j < Settings[i].Length; j++)
                        if (Settings[i][j].Name == Setting)
                            return Settings[i][j].StringValue;
                }
            return string.Empty;
        }
        /// <summary>
        /// Returns the group's stored array itself, or a new empty array when the group is unknown.
        /// </summary>
        public static Property[] GetSettingList(string Group)
        {
            for (int i = 0; i < Groups.Length; i++)
                if (Groups[i] == Group)
                    return Settings[i];
            return new Property[0];
        }
        /// <summary>
        /// Updates the first matching setting in the first group with that name. If the setting is
        /// absent, that group's array grows by one; if the group is absent, a new group holding
        /// only this setting is appended to both arrays.
        /// </summary>
        public static void ChangeSetting(string _Group, string _Setting, string _Value)
        {
            Changed = true;
            for (int i = 0; i < Groups.Length; i++)
            {
                if (Groups[i] == _Group)
                {
                    for (int j = 0; j < Settings[i].Length; j++)
                        if (Settings[i][j].Name == _Setting)
                        {
                            Settings[i][j].Value = _Value;
                            return;
                        }
                    Property[] NewSettings = new Property[Settings[i].Length + 1];
                    for (int j = 0; j < Settings[i].Length; j++)
                        NewSettings[j] = Settings[i][j];
                    NewSettings[Settings[i].Length] = new Property { Name = _Setting, Value = _Value };
                    Settings[i] = NewSettings;
                    return;
                }
            }
            Property[][] NewSettingsGroup = new Property[Settings.Length + 1][];
            for (int i = 0; i < Settings.Length; i++)
                NewSettingsGroup[i] = Settings[i];
            NewSettingsGroup[Settings.Length] = new Property[] { new Property { Name = _Setting, Value = _Value } };
            Settings = NewSettingsGroup;
            string[] NewGroups = new string[Groups.Length + 1];
            for (int i = 0; i < Groups.Length; i++)
                NewGroups[i] = Groups[i];
            NewGroups[Groups.Length] = _Group;
            Groups = NewGroups;
        }
        /// <summary>
        /// Replaces a group's whole list, or appends the group if it is new. When the name and
        /// value counts differ, nothing is stored, but Changed is still set.
        /// </summary>
        public static void ChangeSettingList(string _Group, string[] _Names, string[] _Values)
        {
            Changed = true;
            if (_Names.Length != _Values.Length)
                return;
            Property[] NewSettings = new Property[_Names.Length];
            for (int i = 0; i < _Names.Length; i++)
                NewSettings[i] = new Property { Name = _Names[i], Value = _Values[i] };
            for (int i = 0; i < Groups.Length; i++)
                if (Groups[i] == _Group)
                {
                    Settings[i] = NewSettings;
                    return;
                }
            Property[][] NewSettingsGroup = new Property[Settings.Length + 1][];
            for (int i = 0; i < Settings.Length; i++)
                NewSettingsGroup[i] = Settings[i];
            NewSettingsGroup[Settings.Length] = NewSettings;
            Settings = NewSettingsGroup;
            string[] NewGroups = new string[Groups.Length + 1];
            for (int i = 0; i < Groups.Length; i++)
                NewGroups[i] = Groups[i];
            NewGroups[Groups.Length] = _Group;
            Groups = NewGroups;
        }
        /// <summary>
        /// Rewrites the whole file from memory. Each group is written as a bracketed name, then its
        /// settings as name, tab, value, or as the value alone when the name is empty, then a blank
        /// line.
        /// </summary>
        internal static void Close()
        {
            if (!Changed)
                return;
            StreamWriter OutputStream = new StreamWriter(GetName());
            for (int i = 0; i < Groups.Length; i++)
            {
                OutputStream.WriteLine("[" + Groups[i] + "]");
                for (int j = 0; j < Settings[i].Length; j++)
                {
                    if (Settings[i][j].Name == string.Empty)
                        OutputStream.WriteLine(Settings[i][j].StringValue);
                    else
                        OutputStream.WriteLine(Settings[i][j].Name + "\t" + Settings[i][j].StringValue);
                }
                OutputStream.WriteLine("");
            }
            OutputStream.Close();
                //A very evil way of doing this, by the way, just
                //hand-writing it all out, but it works... for small files.
        }
        internal static bool Exists()
        {
            return File.Exists(GetName());
        }
        /// <summary>
        /// Writes the given lines as the file's entire contents, replacing any existing file. If
        /// the file cannot be opened, a message box shows the error and false is returned. The
        /// in-memory arrays are not touched, so Init must run afterwards to read the new contents.
        /// </summary>
        internal static bool NewDefault(string[] Settings)
        {
            StreamWriter OutputStream;
            try
            {
                OutputStream = new StreamWriter(GetName());
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message, "Could not create settings file");
                return false;
            }
            foreach (string Line in Settings)
                OutputStream.WriteLine(Line);
            OutputStream.Close();
            return true;
        }
        private static string GetName()
        {
            // A bare file name, so it resolves against the current working directory; for example,
            // Game.exe gives Game.ini.
            return Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini";
        }
        #endregion
    }
}
