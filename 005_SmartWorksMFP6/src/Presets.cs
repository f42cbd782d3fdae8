/*
 * Builds and holds the in-memory list of scan, copy, long-scan, FADGI, edit and print presets,
 * answers lookups over it, and keeps per-preset settings as XML files in a folder the caller
 * passes in. BuildPresets must run first. It creates PresetsList and fills it with factory presets
 * set up in code, and runs most of them through LoadUserListForFactoryPreset, so files written
 * earlier by SaveUserListForFactoryPreset can override their display-off user list, display flag
 * and favourite fields. The Get methods filter this one shared list by preset type and, for user
 * presets, by user name. Some of them append to the caller's list and one clears it first.
 * SavePreset writes a whole preset to its own file, and RemovePresetFromList drops the first entry
 * that matches by name and type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// One instance owns PresetsList, and every method reads or changes that single list. Lookups
    /// hand out the list's own Preset objects, not new ones, so a change made to a returned preset
    /// is seen by every later lookup and by OnDefaultScanFolderChanged and the save methods.
    /// </summary>
    public class Presets
    {
        /// <summary>
        /// Stays null until BuildPresets runs, so every lookup, OnDefaultScanFolderChanged and
        /// RemovePresetFromList throw NullReferenceException if called before it. After a build the
        /// order is fixed by BuildFactoryPresets: the copy, scan, copy-and-archive and FADGI sets,
        /// then long-scan, edit and print. The first-match lookups depend on that order.
        /// </summary>
        public List<Preset> PresetsList;

        /// <summary>
        /// Does nothing, so a new instance has a null PresetsList until BuildPresets is called.
        /// </summary>
        public Presets()
        {
            ;
        }

        /// <summary>
        /// Assigns a brand-new list and fills it only with factory presets. Calling it again drops
        /// from this object every preset it held before, including user or global presets other
        /// code had added, and any sidecar changes not yet saved. Presets handed out earlier stay
        /// alive but are no longer in the list.
        /// </summary>
        public void BuildPresets(string folder)
        {
            PresetsList = new List<Preset>();
            if (PresetsList.Count != 0)
            {
                PresetsList.RemoveRange(0, PresetsList.Count);
            }
            // folder is only used to find the sidecar files. A missing folder or missing files
            // leave every preset with its code values, because each read swallows its own
            // exception.
            BuildFactoryPresets(folder);
        }

        /// <summary>
        /// Appends to list, without clearing it first, each preset of the given type that is
        /// factory or global. It also appends any preset of another level whose userName equals
        /// user.name. Example: with factory "P", user presets "Q" owned by u1 and "R" owned by u2
        /// for SCAN_PRESET, a call for u1 adds "P" and "Q". user is dereferenced only for presets
        /// outside the factory and global levels, so a null user fails only once such a preset of
        /// the requested type is reached.
        /// </summary>
        public void GetPresets(List<Preset> list, User user, PresetType type)
        {
            for (int i = 0; i < PresetsList.Count; i++)
            {
                if (PresetsList[i].type == type)
                {
                    if (PresetsList[i].level == PresetLevel.FACTORY_PRESET || PresetsList[i].level == PresetLevel.GLOBAL_PRESET)
                    {
                        list.Add(PresetsList[i]);
                    }
                    else if (user.name == PresetsList[i].userName)
                    {
                        list.Add(PresetsList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first preset of the type whose PresetName equals name under C# string ==,
        /// which is an ordinal, case-sensitive comparison. Level and owner are ignored. It returns
        /// null if nothing matches. Because the factory presets are added first by BuildPresets, a
        /// user preset with the same name and type as a factory one is returned here only if it
        /// sits earlier in the list.
        /// </summary>
        public Preset GetPresetAdmin(string name, PresetType type)
        {
            Preset preset = null;
            for (int i = 0; i < PresetsList.Count; i++)
            {
                if (PresetsList[i].type == type)
                {
                    if (name == PresetsList[i].PresetName)
                    {
                        preset = PresetsList[i];
                        break;
                    }
                }
            }
            return preset;
        }

        /// <summary>
        /// Name lookup within one type for a given user. A factory or global match ends the loop at
        /// once. A USER_PRESET match owned by user.name is only recorded, and the loop goes on. So
        /// whenever a factory or global preset of that name exists it is the one returned, wherever
        /// it sits. A user match is returned only when there is none, and of several user matches
        /// the last wins. Example: for [user "X", factory "X"] the factory "X" is returned; for two
        /// user "X" entries and nothing else, the second one is. Returns null when nothing fits.
        /// </summary>
        public Preset GetPreset(string name, User user, PresetType type)
        {
            Preset preset = null;
            for (int i = 0; i < PresetsList.Count; i++)
            {
                if (PresetsList[i].type == type)
                {
                    if (PresetsList[i].level == PresetLevel.FACTORY_PRESET || PresetsList[i].level == PresetLevel.GLOBAL_PRESET)
                    {
                        if (name == PresetsList[i].PresetName)
                        {
                            preset = PresetsList[i];
                            break;
                        }
                    }
                    // The && order reads user.name only for USER_PRESET entries of the right type,
                    // so a null user is tolerated until one of those is reached. Levels other than
                    // factory, global and user preset are never returned by this method.
                    if (PresetsList[i].level == PresetLevel.USER_PRESET && user.name == PresetsList[i].userName)
                    {
                        if (name == PresetsList[i].PresetName)
                        {
                            preset = PresetsList[i];
                        }
                    }
                }
            }
            return preset;
        }

        /// <summary>
        /// Appends every preset of the type whatever its level, owner or presetDisplayed flag, so
        /// the hidden factory entries (no-filters, the v5.4 pair, RAW TIFF) come back here too.
        /// list is not cleared first, so calling it twice with the same list duplicates entries.
        /// </summary>
        public void GetPresetsAdmin(List<Preset> list, PresetType presetType)
        {
            for (int i = 0; i < PresetsList.Count; i++)
            {
                if (presetType == PresetsList[i].type)
                {
                    list.Add(PresetsList[i]);
                }
            }
        }

        /// <summary>
        /// Fills list with what one user should see for one type, after emptying it so repeated
        /// calls do not pile up entries. Entries whose level has underlying value 0 or 1 are kept
        /// only when presetDisplayed is true. USER_PRESET entries are kept only when their userName
        /// equals username, whatever their display flag. A null username therefore yields only the
        /// displayed entries of levels 0 and 1.
        /// </summary>
        public void GetPresetsDisplay(List<Preset> list, PresetType presetType, string username)
        {
            if (list.Count != 0)
            {
                list.RemoveRange(0, list.Count);
            }
            for (int i = 0; i < PresetsList.Count; i++)
            {
                if (presetType == PresetsList[i].type)
                {
                    PresetLevel level = PresetsList[i].level;
                    // The cast to uint keeps only the enum values 0 and 1. A negative value
                    // becomes a large unsigned number and falls to the else branch. Any level
                    // above 1 other than USER_PRESET is never listed.
                    if ((uint)level <= 1u)
                    {
                        // presetDisplayed may have been overwritten from a .fac file by
                        // LoadUserListForFactoryPreset, so hiding or showing a factory preset
                        // carries over to the next BuildPresets once it has been saved.
                        if (PresetsList[i].presetDisplayed)
                        {
                            list.Add(PresetsList[i]);
                        }
                    }
                    else if (level == PresetLevel.USER_PRESET && username != null && username == PresetsList[i].userName)
                    {
                        list.Add(PresetsList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the new default folder into every preset in the list, user presets included.
        /// SavePreset blanks this field on the preset before writing it, so the folder set here is
        /// not written into .pst files.
        /// </summary>
        public void OnDefaultScanFolderChanged(string folder)
        {
            for (int i = 0; i < PresetsList.Count; i++)
            {
                PresetsList[i].scanFolder = folder;
            }
        }

        /// <summary>
        /// Overlays the values SaveUserListForFactoryPreset saved for one preset. Each value lives
        /// in its own XML file whose stem is PresetName, an underscore and the type's enum name, so
        /// the FADGI preset reads FADGI_FADGI_PRESET.off, .fac, .fav and .ufav. The .off list is
        /// read for any level, the other three only for FACTORY_PRESET. Each read has its own empty
        /// catch, so a missing, locked or malformed file keeps the value the builder set and does
        /// not stop the next read. Callers must call it after their own assignments, or those would
        /// overwrite the loaded values.
        /// </summary>
        private void LoadUserListForFactoryPreset(Preset preset, string folder)
        {
            // Each file is read with a serializer for its exact stored type: List<string> for .off
            // and .ufav, bool for .fac and .fav. The save method writes the same names with the
            // same types, so a change to a name, extension or type on one side must be made on the
            // other too.
            XmlSerializer deserializer = new XmlSerializer(typeof(List<string>));

            // The stem is built from the display name and the enum name. Renaming a preset or a
            // PresetType member therefore leaves files saved under the old stem unread, and the
            // preset falls back to its code values.
            string f = Path.Combine(folder, preset.PresetName + "_" + preset.type.ToString() + ".off");
            try
            {
                using (FileStream fileStream = File.Open(f, FileMode.Open))
                {
                    // The cast only succeeds for a file whose XML root is what XmlSerializer
                    // writes for List<string>. Any other content makes Deserialize throw
                    // InvalidOperationException, which the catch swallows, leaving
                    // displayOffUserList as it was.
                    preset.displayOffUserList = (List<string>)deserializer.Deserialize(fileStream);
                }
            }
            catch { };

            deserializer = new XmlSerializer(typeof(bool));
            if (preset.level == PresetLevel.FACTORY_PRESET)
            {
                f = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".fac");
                try
                {
                    using (FileStream fileStream = File.Open(f, FileMode.Open))
                    {
                        // Replaces the presetDisplayed value set by the builder, for example
                        // turning a preset built hidden back on. GetPresetsDisplay uses this flag
                        // to hide presets of level 0 and 1.
                        preset.presetDisplayed = (bool)deserializer.Deserialize(fileStream);
                    }
                }
                catch { };
            }

            deserializer = new XmlSerializer(typeof(bool));
            if (preset.level == PresetLevel.FACTORY_PRESET)
            {
                f = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".fav");
                try
                {
                    using (FileStream fileStream = File.Open(f, FileMode.Open))
                    {
                        // isFavorite is a single bool for the preset. The .ufav file read next
                        // holds favouriteList, a list of strings, kept in a separate file so each
                        // can be missing without affecting the other.
                        preset.isFavorite = (bool)deserializer.Deserialize(fileStream);
                    }
                }
                catch { };
            }

            deserializer = new XmlSerializer(typeof(List<string>));
            if (preset.level == PresetLevel.FACTORY_PRESET)
            {
                f = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".ufav");
                try
                {
                    using (FileStream fileStream = File.Open(f, FileMode.Open))
                    {
                        preset.favouriteList = (List<string>)deserializer.Deserialize(fileStream);
                    }
                }
                catch { };
            }
        }

        /// <summary>
        /// Writes the files LoadUserListForFactoryPreset reads back, with the same stems,
        /// extensions and serializer types. FileMode.Create replaces an existing file. Each write
        /// or delete has its own empty catch, so a failure loses only that one file, and the caller
        /// is not told. For levels other than FACTORY_PRESET only the .off file is written or
        /// removed.
        /// </summary>
        public void SaveUserListForFactoryPreset(Preset preset, string folder)
        {
            string r = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".off");

            // Unlike the other fields, displayOffUserList.Count is read outside any try. A null
            // list therefore throws out of this method before any file is written, so callers must
            // leave it non-null.
            XmlSerializer formatter = new XmlSerializer(typeof(List<string>));

            // An empty displayOffUserList removes any earlier .off file on disk, so it is not
            // loaded again next time.
            if (preset.displayOffUserList.Count == 0)
            {
                try
                {
                    // File.Delete does not fail when the file is absent, so saving an empty list
                    // for a preset that never had a file just does nothing.
                    File.Delete(r);
                }
                catch { };
            }
            else
            {
                try
                {
                    using (FileStream fileStream = File.Open(r, FileMode.Create))
                    {
                        formatter.Serialize(fileStream, preset.displayOffUserList);
                        fileStream.Flush();
                    }
                }
                catch { };
            }
            formatter = new XmlSerializer(typeof(bool));
            // The display flag and the two favourite fields are stored only for factory presets,
            // matching the load side, which reads them only for that level.
            if (preset.level == PresetLevel.FACTORY_PRESET)
            {
                r = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".fac");
                try
                {
                    using (FileStream fileStream = File.Open(r, FileMode.Create))
                    {
                        // Written even when it equals the builder's value. Once saved, the file,
                        // not the code, decides this flag on every later build, until the file is
                        // removed.
                        formatter.Serialize(fileStream, preset.presetDisplayed);
                        fileStream.Flush();
                    }
                }
                catch { };
            }

            formatter = new XmlSerializer(typeof(bool));
            if (preset.level == PresetLevel.FACTORY_PRESET)
            {
                r = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".fav");
                try
                {
                    using (FileStream fileStream = File.Open(r, FileMode.Create))
                    {
                        formatter.Serialize(fileStream, preset.isFavorite);
                        fileStream.Flush();
                    }
                }
                catch { };
            }

            formatter = new XmlSerializer(typeof(List<string>));
            // As with .off, an empty favouriteList removes any existing .ufav file.
            if (preset.level == PresetLevel.FACTORY_PRESET)
            {
                r = Path.Combine(folder, folder, preset.PresetName + "_" + preset.type.ToString() + ".ufav");
                try
                {
                    // This Count check sits inside the try, so a null favouriteList is swallowed
                    // here rather than thrown. The return only ends the method early, because this
                    // is its last block.
                    if (preset.favouriteList.Count == 0)
                    {
                        File.Delete(r);
                        return;
                    }
                    using (FileStream fileStream = File.Open(r, FileMode.Create))
                    {
                        // Serialises the whole list. An empty list never reaches this line, so no
                        // .ufav file ever holds an empty list.
                        formatter.Serialize(fileStream, preset.favouriteList);

                        fileStream.Flush();
                    }
                }
                catch { };
            }
        }

        /// <summary>
        /// Adds six LONG_SCAN_PRESET factory presets: colour, greyscale and black-and-white, first
        /// at QUALITY_LONG_SCAN and then again at QUALITY_LONG_SCAN_300DPI. All six use
        /// COLORIMETRIC intent, auto paper size, time-stamped file names with the scan prefix,
        /// filter black point 0, white point 255 and brightness 0, and useAbsoluteThresholdWBPoint
        /// false.
        /// </summary>
        private void BuildLongScanPresets(string folder)
        {
            // The cast needs Application.Current to be this program's App and throws
            // InvalidCastException otherwise. A null Current passes the cast but fails at the
            // first GetDefaultScanFolder call.
            App app = (App)Application.Current;
            Preset preset = new Preset();
            // The name comes from a resource string and also forms the sidecar file stem, so
            // changing the resource text leaves files saved under the old name unread.
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.ColorScanLongString;
            preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.LONG_SCAN_PRESET;
            // Each preset takes the default scan folder as it is at build time.
            // OnDefaultScanFolderChanged updates every preset later.
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            preset.colourMode = ColourMode.Colour;
            preset.defaultQuality = QUALITY_SETTING.QUALITY_LONG_SCAN;

            preset.filterBlackPoint = 0;
            preset.filterWhitePoint = 255;
            preset.filterBrightness = 0;

            preset.useAbsoluteThresholdWBPoint = false;
            LoadUserListForFactoryPreset(preset, folder);

            PresetsList.Add(preset);

            preset = new Preset();
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.GrayLongScanString;
            preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.LONG_SCAN_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            preset.colourMode = ColourMode.Greyscale;
            preset.defaultQuality = QUALITY_SETTING.QUALITY_LONG_SCAN;
            preset.filterBlackPoint = 0;
            preset.filterWhitePoint = 255;
            preset.filterBrightness = 0;
            preset.useAbsoluteThresholdWBPoint = false;

            LoadUserListForFactoryPreset(preset, folder);
            PresetsList.Add(preset);

            preset = new Preset();
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.BWLongScanString;
            preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.LONG_SCAN_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            preset.colourMode = ColourMode.BlackAndWhite;
            preset.defaultQuality = QUALITY_SETTING.QUALITY_LONG_SCAN;
            // Only the black-and-white presets set monoMode and monoThreshold (Threshold, 200).
            // The colour and grey presets leave both at the Preset defaults.
            preset.monoMode = MonoMode.Threshold;
            preset.monoThreshold = 200;
            preset.filterBlackPoint = 0;
            preset.filterWhitePoint = 255;
            preset.filterBrightness = 0;
            preset.useAbsoluteThresholdWBPoint = false;

            LoadUserListForFactoryPreset(preset, folder);
            PresetsList.Add(preset);

            // 300 dpi

            preset = new Preset();
            // Same names as the first three plus a suffix. The suffix changes the file stem, so a
            // name N gives "N (300 dpi)_LONG_SCAN_PRESET.off" and the two resolutions keep
            // separate saved settings.
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.ColorScanLongString + " (300 dpi)";
            preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.LONG_SCAN_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            preset.colourMode = ColourMode.Colour;
            // Only the name and this quality differ from the first colour long-scan preset. The
            // same holds for the grey and black-and-white pairs.
            preset.defaultQuality = QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI;

            preset.filterBlackPoint = 0;
            preset.filterWhitePoint = 255;
            preset.filterBrightness = 0;

            preset.useAbsoluteThresholdWBPoint = false;
            LoadUserListForFactoryPreset(preset, folder);

            PresetsList.Add(preset);

            preset = new Preset();
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.GrayLongScanString + " (300 dpi)";
            preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.LONG_SCAN_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            preset.colourMode = ColourMode.Greyscale;
            preset.defaultQuality = QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI;
            preset.filterBlackPoint = 0;
            preset.filterWhitePoint = 255;
            preset.filterBrightness = 0;
            preset.useAbsoluteThresholdWBPoint = false;

            LoadUserListForFactoryPreset(preset, folder);
            PresetsList.Add(preset);

            preset = new Preset();
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.BWLongScanString + " (300 dpi)";
            preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.LONG_SCAN_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            preset.colourMode = ColourMode.BlackAndWhite;
            preset.defaultQuality = QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI;
            preset.monoMode = MonoMode.Threshold;
            preset.monoThreshold = 200;
            preset.filterBlackPoint = 0;
            preset.filterWhitePoint = 255;
            preset.filterBrightness = 0;
            preset.useAbsoluteThresholdWBPoint = false;

            LoadUserListForFactoryPreset(preset, folder);
            PresetsList.Add(preset);
        }

        /// <summary>
        /// Builds the factory presets for one type. FADGI_PRESET gets two presets, and only when
        /// app.allowFADGI is true. Any other type gets the same sixteen presets, plus a seventeenth
        /// hidden RAW TIFF preset for SCAN_PRESET. For COPY_PRESET, scanFileType is set to TIFF on
        /// each of the sixteen except the no-filters one. The same names recur across types, so
        /// lookups and RemovePresetFromList have to match on type as well as name.
        /// </summary>
        private void BuildCopyScanPresets(PresetType type, string folder)
        {
            App app = (App)Application.Current;

            if (type == PresetType.FADGI_PRESET)
            {
                if (app.allowFADGI && type == PresetType.FADGI_PRESET)
                {
                    // Intent is ABSOLUTE. The input ICC profile, both output profile fields, the
                    // gamma and the brightness are read from app here, once, when the list is
                    // built.
                    Preset preset = new Preset();
                    preset.level = PresetLevel.FACTORY_PRESET;
                    preset.PresetName = "FADGI";
                    preset.type = PresetType.FADGI_PRESET;
                    preset.scanFolder = app.GetDefaultScanFolder();
                    preset.scanTimeStampOn = true;
                    preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                    preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                    preset.colourMode = ColourMode.Colour;

                    preset.renderingIntent = RENDERING_INTENT.ABSOLUTE;

                    preset.inputIccProfile = app.GetFADGIProfile();
                    // The same call feeds the conversion profile and the profile to embed, and
                    // embedOutputProfile is switched on below, so the saved file carries the
                    // output profile it was converted to.
                    preset.outputProfile = app.GetFadgiOutputProfile();
                    preset.outputProfileToEmbed = app.GetFadgiOutputProfile();
                    preset.smoothAmount = 70;
                    preset.smoothRadius = 1;
                    preset.sharpenIntensity = 0.0;
                    preset.sharpenRadius = 0.0;
                    preset.sharpenThreshold = 0;
                    preset.scanGamma = app.GetFADGIScanGamma();
                    preset.scanBrightness = app.GetFADGIScanBrightness();
                    preset.useAbsoluteThresholdWBPoint = false;
                    preset.paperWhite = 210;
                    preset.paperWhiteGain = 5.0;
                    preset.embedOutputProfile = true;

                    LoadUserListForFactoryPreset(preset, folder);

                    PresetsList.Add(preset);

                    // The RAW_TIF companion sets no rendering intent, profiles, smoothing or
                    // sharpening, so those stay at the Preset defaults. It does take the FADGI
                    // gamma and brightness from app.
                    preset = new Preset();
                    preset.PresetName = "RAW TIFF_FADGI";
                    preset.type = PresetType.FADGI_PRESET;
                    preset.presetDisplayed = true;
                    preset.scanFileType = InternalFileType.RAW_TIF;
                    preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                    preset.level = PresetLevel.FACTORY_PRESET;
                    preset.filterBlackPoint = 0;
                    preset.filterWhitePoint = 255;
                    preset.filterBrightness = 0;
                    preset.colourMode = ColourMode.Colour;
                    preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                    preset.scanFolder = app.GetDefaultScanFolder();
                    preset.scanTimeStampOn = true;
                    preset.scanGamma = app.GetFADGIScanGamma();
                    preset.scanBrightness = app.GetFADGIScanBrightness();
                    preset.presetDisplayed = false;  // still build the preset but don't display it
                    LoadUserListForFactoryPreset(preset, folder);
                    PresetsList.Add(preset);
                }
            }
            else
            {
                Preset preset = new Preset();
                // The COPY_PRESET check is repeated before each preset. Copies get TIFF while scan
                // and copy-and-archive presets keep the Preset default file type.
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.ColorCadString;
                preset.renderingIntent = RENDERING_INTENT.ABSOLUTE;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 1.0;
                preset.sharpenRadius = 3.0;
                preset.sharpenThreshold = 10;
                preset.filterBlackPoint = 35;
                preset.filterWhitePoint = 220;
                preset.filterBrightness = 0;
                preset.useAbsoluteThresholdWBPoint = false;
                preset.iccBlackPt = 35;
                preset.paperWhite = 210;
                preset.paperWhiteGain = 5.0;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                preset.fineDetailLevel = 1;
                preset.fineDetail = false;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                // Hidden in the code, but set before LoadUserListForFactoryPreset, so a saved .fac
                // file can still make it visible.
                preset.presetDisplayed = false;
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.NoFiltersString;
                preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 0.0;
                preset.sharpenRadius = 0.0;
                preset.sharpenThreshold = 0;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.useAbsoluteThresholdWBPoint = false;
                preset.iccBlackPt = 0;
                preset.paperWhite = 255;
                preset.paperWhiteGain = 4.0;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO;
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetColorMixedString;
                preset.renderingIntent = RENDERING_INTENT.ABSOLUTE;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 1.0;
                preset.sharpenRadius = 3.0;
                preset.sharpenThreshold = 10;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                // Among the sixteen, only this preset and the colour-lines one set
                // useAbsoluteThresholdWBPoint to true. The rest set false or leave the default.
                preset.useAbsoluteThresholdWBPoint = true;
                preset.iccBlackPt = 35;
                preset.paperWhite = 230;
                preset.paperWhiteGain = 5.0;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.ColorLinesString;
                preset.renderingIntent = RENDERING_INTENT.ABSOLUTE;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 3.0;
                preset.sharpenRadius = 3.0;
                preset.sharpenThreshold = 10;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.useAbsoluteThresholdWBPoint = true;
                preset.iccBlackPt = 60;
                preset.paperWhite = 210;
                preset.paperWhiteGain = 5.0;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                preset.fineDetailLevel = 1;
                preset.fineDetail = true;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                // The " v5.4" suffix gives this hidden preset its own name and so its own sidecar
                // files, separate from the visible colour-mixed preset.
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetColorMixedString + " v5.4";
                preset.presetDisplayed = false;  // still build the preset but don't display it
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 1.0;
                preset.sharpenRadius = 5.0;
                preset.sharpenThreshold = 10;
                preset.filterBlackPoint = 20;
                preset.filterWhitePoint = 240;
                preset.filterBrightness = 0;
                preset.fineDetailLevel = 1;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetPhotoString;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.filterBlackPoint = 10;
                preset.filterWhitePoint = 250;
                preset.filterBrightness = 0;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 0.0;
                preset.sharpenRadius = 0.0;
                preset.sharpenThreshold = 0;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);
                // Set after the preset was added to the list. The list holds this same object, so
                // the values still apply, and because the sidecar load never touches fineDetail or
                // fineDetailLevel, the order does not change the result.
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.ColorLinesString + " v5.4";
                preset.presetDisplayed = false;  // still build the preset but don't display it
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.filterBlackPoint = 40;
                preset.filterWhitePoint = 220;
                preset.filterBrightness = 0;
                preset.sharpenIntensity = 25.0;
                preset.sharpenRadius = 5.0;
                preset.sharpenThreshold = 10;
                preset.colourMode = ColourMode.Colour;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);
                // Same late assignment as the photo preset above. fineDetail ends up true on the
                // listed object.
                preset.fineDetail = true;
                preset.fineDetailLevel = 1;

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetGreyphotoString;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Greyscale;
                preset.sharpenIntensity = 0.0;
                preset.sharpenRadius = 0.0;
                preset.sharpenThreshold = 0;
                preset.filterBlackPoint = 10;
                preset.filterWhitePoint = 250;
                preset.filterBrightness = 0;
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;
                // greyBalance is cleared explicitly only in the three greyscale presets. The
                // colour and black-and-white ones leave the Preset default.
                preset.greyBalance = false;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetGreyGraphicsString;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Greyscale;
                preset.sharpenIntensity = 1.0;
                preset.sharpenRadius = 5.0;
                preset.sharpenThreshold = 10;
                preset.filterBlackPoint = 20;
                preset.filterWhitePoint = 240;
                preset.filterBrightness = 0;
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;
                preset.greyBalance = false;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetGreyLinesString;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Greyscale;
                preset.sharpenIntensity = 25.0;
                preset.sharpenRadius = 5.0;
                preset.sharpenThreshold = 10;
                preset.filterBlackPoint = 40;
                preset.filterWhitePoint = 220;
                preset.filterBrightness = 0;
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;
                preset.greyBalance = false;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                // The three black-and-white presets differ only in how they binarise: this one
                // uses threshold 200, the next threshold 80, and the third Adaptive mode with
                // adaptiveThresholdLevel 15.
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.BWClean;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.BlackAndWhite;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.monoMode = MonoMode.Threshold;
                preset.monoThreshold = 200;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.BWDirty;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.BlackAndWhite;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.monoMode = MonoMode.Threshold;
                preset.monoThreshold = 80;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.BWCVeryDirty;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.BlackAndWhite;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.monoMode = MonoMode.Adaptive;
                preset.adaptiveThresholdLevel = 15;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.BluePrint;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.BlackAndWhite;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.monoMode = MonoMode.Threshold;
                preset.monoThreshold = 210;
                // With threshold 210, this is the only preset here that sets imageInvert.
                preset.imageInvert = true;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                // Works in colour rather than black-and-white. It is the only preset here that
                // sets filterGamma and the red, green and blue shifts, and it sets presetDisplayed
                // true explicitly.
                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.BluePrint2String;
                preset.renderingIntent = RENDERING_INTENT.ABSOLUTE;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
                preset.presetDisplayed = true;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.useAbsoluteThresholdWBPoint = false;
                preset.iccBlackPt = 35;
                preset.paperWhite = 230;
                preset.paperWhiteGain = 5.0;
                preset.filterBlackPoint = 35;
                preset.filterWhitePoint = 160;
                preset.filterBrightness = 0;
                preset.filterGamma = 0.7f;
                preset.RedShift = 1.0f;
                preset.BlueShift = 0.2f;
                preset.GreenShift = 0.2f;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 1.0;
                preset.sharpenRadius = 3.0;
                preset.sharpenThreshold = 10;
                preset.fineDetail = false;
                preset.level = PresetLevel.FACTORY_PRESET;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                preset = new Preset();
                if (type == PresetType.COPY_PRESET)
                {
                    preset.scanFileType = InternalFileType.TIFF;
                }
                preset.PresetName = SmartWorks_MFP6.Properties.Resources.Blueprint3String;
                preset.renderingIntent = RENDERING_INTENT.COLORIMETRIC;
                preset.level = PresetLevel.FACTORY_PRESET;
                preset.type = type;
                preset.scanFolder = app.GetDefaultScanFolder();
                preset.scanTimeStampOn = true;
                preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                preset.colourMode = ColourMode.Colour;
                preset.sharpenIntensity = 0.0;
                preset.sharpenRadius = 0.0;
                preset.sharpenThreshold = 0;
                preset.filterBlackPoint = 0;
                preset.filterWhitePoint = 255;
                preset.filterBrightness = 0;
                preset.useAbsoluteThresholdWBPoint = false;
                preset.iccBlackPt = 0;
                preset.paperWhite = 240;
                preset.paperWhiteGain = 4.0;
                preset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO;
                preset.fineDetail = false;
                preset.fineDetailLevel = 1;
                // Only this preset sets specialBluePrintFilterEnabled to true. The EDIT preset
                // sets it false and the rest leave the default.
                preset.specialBluePrintFilterEnabled = true;
                LoadUserListForFactoryPreset(preset, folder);
                PresetsList.Add(preset);

                if (type == PresetType.SCAN_PRESET)
                {
                    // Add RAW TIFF after all factory presets are built
                    preset = new Preset();
                    // Hidden, saves RAW_TIF, and sets no intent, sharpening or profile fields. Its
                    // fixed literal name gives the file stem "RAW TIFF_SCAN_PRESET".
                    preset.PresetName = "RAW TIFF";
                    preset.presetDisplayed = false;
                    preset.scanFileType = InternalFileType.RAW_TIF;
                    preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
                    preset.level = PresetLevel.FACTORY_PRESET;
                    preset.type = type;
                    preset.filterBlackPoint = 0;
                    preset.filterWhitePoint = 255;
                    preset.filterBrightness = 0;
                    preset.colourMode = ColourMode.Colour;
                    preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                    preset.scanFolder = app.GetDefaultScanFolder();
                    preset.scanTimeStampOn = true;
                    LoadUserListForFactoryPreset(preset, folder);
                    PresetsList.Add(preset);
                }
            }
        }

        /// <summary>
        /// Sets the order of the list: the copy, scan, copy-and-archive and FADGI sets, then
        /// long-scan, then one EDIT and one PRINT preset. Without FADGI allowed that is 16 + 17 +
        /// 16 + 6 + 2 = 57 presets, or 59 with the two FADGI ones.
        /// </summary>
        private void BuildFactoryPresets(string folder)
        {
            BuildCopyScanPresets(PresetType.COPY_PRESET, folder);
            BuildCopyScanPresets(PresetType.SCAN_PRESET, folder);
            BuildCopyScanPresets(PresetType.COPY_AND_ARCHIVE_PRESET, folder);
            BuildCopyScanPresets(PresetType.FADGI_PRESET, folder);
            BuildLongScanPresets(folder);

            App app = (App)Application.Current;
            // Unlike the others, the EDIT preset is never passed to LoadUserListForFactoryPreset,
            // so after every build it has exactly these code values. Its colourMode is Auto.
            Preset preset = new Preset();
            preset.PresetName = "EDIT";
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.EDIT_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.colourMode = ColourMode.Auto;
            preset.specialBluePrintFilterEnabled = false;

            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            PresetsList.Add(preset);

            preset = new Preset();
            preset.PresetName = SmartWorks_MFP6.Properties.Resources.PresetPrintString;
            preset.level = PresetLevel.FACTORY_PRESET;
            preset.type = PresetType.PRINT_PRESET;
            preset.scanFolder = app.GetDefaultScanFolder();
            preset.scanTimeStampOn = true;
            preset.scanFilenamePrefix = SmartWorks_MFP6.Properties.Resources.ScanString;
            preset.paperSize = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            PresetsList.Add(preset);

            // The print preset is loaded after it is added. The list holds the same object, so the
            // loaded values still appear there.
            LoadUserListForFactoryPreset(preset, folder);
        }

        /// <summary>
        /// Serialises the whole preset with XmlSerializer into folder. The file name is the name,
        /// an underscore, the type name, ".pst" and App.GetPresetVersion() appended as text, so a
        /// preset "P" of SCAN_PRESET goes to P_SCAN_PRESET.pst plus the version text. It blanks
        /// scanFolder on the passed object itself, so that preset, and the list entry if it is the
        /// same object, has no folder until OnDefaultScanFolderChanged or a rebuild sets one.
        /// Unlike the sidecar saves, I/O and serialisation errors reach the caller.
        /// </summary>
        public void SavePreset(Preset preset, String folder)
        {
            string filename = Path.Combine(folder, preset.PresetName + "_" + preset.type.ToString() + ".pst" + App.GetPresetVersion());

            // clear the scan path so that a host-specific path is not stored with the preset
            preset.scanFolder = "";

            XmlSerializer formatter = new XmlSerializer(typeof(Preset));
            // FileMode.Create truncates an existing file of the same name, so saving again keeps
            // only the latest state of the preset.
            using (FileStream fileStream = File.Open(filename, FileMode.Create))
            {
                formatter.Serialize(fileStream, preset);
                fileStream.Flush();
            }
        }

        /// <summary>
        /// Removes only the first entry whose name and type both match p. Level and owner are not
        /// compared, so it removes whichever of a same-named factory and user preset comes first.
        /// It does nothing when no entry matches.
        /// </summary>
        internal void RemovePresetFromList(Preset p)
        {
            foreach (Preset preset in this.PresetsList)
            {
                if (preset.PresetName == p.PresetName && preset.type == p.type)
                {
                    this.PresetsList.Remove(preset);
                    // The immediate return is needed: going on with the foreach after Remove
                    // changed the list would throw InvalidOperationException.
                    return;
                }
            }
        }
    }
}
