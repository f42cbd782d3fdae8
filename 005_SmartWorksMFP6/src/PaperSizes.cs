/*
 * Builds and queries a list of selectable paper sizes, each held as a PaperSizes record with a
 * display name, short name, width and height in inches, group, size reference and portrait flag.
 * populatePaperSizeList is the entry point: it replaces paperList with entries from the enabled
 * groups, and keeps a standard size only when it fits inside the current min/max width and height
 * properties, so those properties must be set before it runs. Every lookup method scans the
 * paperList built by the last populate call, whether it searches by display name, size reference
 * or position. GetNearestPaperWidth repopulates that shared list itself. ChangeOrientation maps a
 * size to its rotated counterpart and falls back to the auto size when that counterpart is not on
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// This class will generate a list of papers that will be available in the Dashboard, it is 
    /// dynamic and can be change at will.
    /// ID= contains the index in the list.
    /// paperName= contains the name of the paper, this name will the one to be displayed in the UI.
    /// hasWidth= if this is true the paper takes the width from the file.
    /// widthInInches = the with of the paper in Inches
    /// hasHeight= if this is true the paper takes the height from the file.
    /// heightInInches= the height of the paper in Inches
    /// fixedWidth= if true the width is fixed.
    /// fixedHeight= if true the height is fixed.
    /// paperList = the actual list of papers.
    /// </summary>

    public class PaperSizesList
    {
        /// <summary>
        /// Lower bounds in whole inches that AddNewPaper compares inclusively against width and
        /// height; populatePaperSizeList filters with minWidthInches and minHeightInches instead.
        /// </summary>
        public const int MIN_SCAN_WIDTH_INCHES = 5;
        public const int MIN_SCAN_HEIGHT_INCHES = 5;
        /// <summary>
        /// Default paper dimension in whole inches, from which the millimetre constant below is
        /// derived.
        /// </summary>
        public const int DEFAULT_PAPER_SIZE_INCHES = 8;
        /// <summary>
        /// Uses the integer factor 25, so 8 × 25 = 200; the 25.4 factor that the custom sizes are
        /// divided by would give 203.2.
        /// </summary>
        public const int DEFAULT_PAPER_SIZE_MM = DEFAULT_PAPER_SIZE_INCHES * 25;    // 200mm

        /// <summary>
        /// Plain integer group codes; each list entry records its group as a PAPER_GROUP_REF value
        /// instead.
        /// </summary>
        public const int ISO = 1;
        public const int ARCH = 2;
        public const int ANSI = 3;
        /// <summary>
        /// Replaced by a new list on every populatePaperSizeList call, including the one inside
        /// GetNearestPaperWidth. It is null until the first call, and the lookup methods index it
        /// directly, so populatePaperSizeList must run before any lookup.
        /// </summary>
        public List<PaperSizes> paperList;
        /// <summary>
        /// Inclusive upper bound on the width of standard sizes admitted by populatePaperSizeList,
        /// and also the width given to the full-width entry; GetNearestPaperWidth overwrites it
        /// with 200.
        /// </summary>
        public double maxWidthInches { get; set; }
        /// <summary>
        /// Inclusive lower bound on standard size width; GetNearestPaperWidth leaves it untouched,
        /// so whatever value it held still filters that search.
        /// </summary>
        public double minWidthInches { get; set; }
        /// <summary>
        /// Height counterparts of the width bounds, applied in the same inclusive check;
        /// GetNearestPaperWidth sets maxHeightInches to 200 and leaves minHeightInches as it was.
        /// </summary>
        public double maxHeightInches { get; set; }
        public double minHeightInches { get; set; }

        // -------------------------------------------------------------------
        /// <summary>
        /// This method will take the information and create the list.
        /// </summary>
        /// <param name="auto"> AUTO-scan paper list</param>
        /// <param name="iso">ISO-scan paper list</param>
        /// <param name="ansi">ANSI-scan paper list</param>
        /// <param name="arch">ARCH-scan paper list</param>
        /// <param name="jisb">JIS B-scan paper list</param>
        /// <param name="custom">customised-scan paper list</param>
        public List<PaperSizes> populatePaperSizeList(bool auto, bool iso, bool ansi, bool arch, bool jisb, bool custom)
        {
            // The previous list object is not cleared, because paperList points to the fresh list
            // before the delete call runs, so a caller still holding the list returned by an
            // earlier call keeps its old contents.
            paperList = new List<PaperSizes>();  // Make a new one
            DeletePaperList();  // Delete existing one
            PaperSizes temp;

            int index = 0;  // Index given to the papersizes
                            // Populate AUTO
            double width;
            double height;
            // The auto group is added without any size check, in the order auto,
            // auto-to-fixed-width, full width, so when enabled these three take positions 0 to 2
            // and push every later entry down by three.
            if (auto)
            {
                // The two auto entries carry zero width and height, so GetPaperSizeInches reports
                // 0 × 0 for them while still returning true.
                width = 0;
                height = 0;
                // The same resource text is used as display name and short name, so a name lookup
                // with that text finds this entry.
                temp = new PaperSizes(index, Properties.Resources.AutoString, Properties.Resources.AutoString, true, width, true, true, height, true, PAPER_GROUP_REF.AUTO_GROUP, PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE, true);
                paperList.Add(temp);

                // Shares the zero size of the entry above; only its display name and size
                // reference tell it apart from the plain auto entry.
                temp = new PaperSizes(index, Properties.Resources.AutoSizetoFixedWidthString, Properties.Resources.AutoSizetoFixedWidthString, true, width, true, true, height, true, PAPER_GROUP_REF.AUTO_GROUP, PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH, true);
                paperList.Add(temp);

                // Read at call time, so the full-width entry reflects whatever maxWidthInches held
                // when the list was built; with maxWidthInches at 36 it is stored as 36 × 0
                // inches.
                width = maxWidthInches;    // Max width
                height = 0;
                temp = new PaperSizes(index, Properties.Resources.FullWidthString, Properties.Resources.FullWidthString, true, width, true, true, height, true, PAPER_GROUP_REF.AUTO_GROUP, PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH, true);
                paperList.Add(temp);
            }

            // Populate ISO
            if (iso)
            {
                // ISO sizes are stored in inches as millimetres divided by 25.4: 8.267716535433072
                // × 25.4 = 210 and 11.692913385826772 × 25.4 = 297.
                width = 8.267716535433072;
                height = 11.692913385826772;
                // Each standard size is added only when both dimensions lie inside the inclusive
                // min/max bounds. With maxWidthInches 11 and the other bounds permissive, A4 (8.27
                // wide) passes, while A4 (L) at 11.69 wide fails and is left out.
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    // Portrait entries pass true as the last argument; the position this entry
                    // gets depends on how many earlier entries were admitted.
                    temp = new PaperSizes(index, "A4", "A4", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A4, true);
                    paperList.Add(temp);
                }
                // Each landscape entry swaps the two values of the portrait size above it and is
                // built with the portrait flag false, which GetNearestPaperWidth uses to skip it.
                height = 8.267716535433072;
                width = 11.692913385826772;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    // The short name is the same as the portrait entry's, so only the display name
                    // separates the two orientations in name lookups.
                    temp = new PaperSizes(index, "A4 (L)", "A4", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A4L, false);
                    paperList.Add(temp);
                }
                width = 11.692913385826772;
                height = 16.535433070866144;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A3", "A3", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A3, true);
                    paperList.Add(temp);
                }
                height = 11.692913385826772;
                width = 16.535433070866144;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A3 (L)", "A3", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A3L, false);
                    paperList.Add(temp);
                }
                width = 16.535433070866144;
                height = 23.385826771653544;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A2", "A2", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A2, true);
                    paperList.Add(temp);
                }
                height = 16.535433070866144;
                width = 23.385826771653544;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A2 (L)", "A2", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A2L, false);
                    paperList.Add(temp);
                }
                width = 23.385826771653544;
                height = 33.110236220472444;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A1", "A1", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A1, true);
                    paperList.Add(temp);
                }
                height = 23.385826771653544;
                width = 33.110236220472444;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A1 (L)", "A1", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A1L, false);
                    paperList.Add(temp);
                }
                // A0 is the largest ISO size listed, so it is also the first ISO size a small
                // maxWidthInches or maxHeightInches drops.
                width = 33.110236220472444;
                height = 46.811023622047244;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A0", "A0", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A0, true);
                    paperList.Add(temp);
                }
                height = 33.110236220472444;
                width = 46.811023622047244;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "A0 (L)", "A0", true, width, true, true, height, true, PAPER_GROUP_REF.ISO, PAPER_SIZE_REF.PAPER_SIZE_A0L, false);
                    paperList.Add(temp);
                }
            }
            // Populate ANSI
            if (ansi)
            {
                // ANSI sizes are exact inch values; with maxWidthInches 36 and maxHeightInches
                // 200, ANSI E (34 × 44) is kept while ANSI E (L) (44 × 34) fails the width check.
                width = 8.5;
                height = 11d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI A", "A", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_A, true);
                    paperList.Add(temp);
                }
                height = 8.5;
                width = 11d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI A (L)", "A", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_AL, false);
                    paperList.Add(temp);
                }
                width = 11d;
                height = 17d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI B", "B", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_B, true);
                    paperList.Add(temp);
                }
                height = 11d;
                width = 17d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI B (L)", "B", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_BL, false);
                    paperList.Add(temp);
                }
                width = 17d;
                height = 22d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI C", "C", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_C, true);
                    paperList.Add(temp);
                }
                height = 17d;
                width = 22d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI C (L)", "C", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_CL, false);
                    paperList.Add(temp);
                }
                width = 22d;
                height = 34d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI D", "D", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_D, true);
                    paperList.Add(temp);
                }
                height = 22d;
                width = 34d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI D (L)", "D", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_DL, false);
                    paperList.Add(temp);
                }
                width = 34d;
                height = 44d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI E", "E", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_E, true);
                    paperList.Add(temp);
                }
                height = 34d;
                width = 44d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI E (L)", "E", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_EL, false);
                    paperList.Add(temp);
                }
                // The E+ pair is listed after E, so entries inside a group follow a fixed sequence
                // and not a strict size order.
                width = 36d;
                height = 46d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI E+", "E+", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_Eplus, true);
                    paperList.Add(temp);
                }
                height = 36d;
                width = 46d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ANSI E+ (L)", "E+", true, width, true, true, height, true, PAPER_GROUP_REF.ANSI, PAPER_SIZE_REF.PAPER_SIZE_ANSI_EplusL, false);
                    paperList.Add(temp);
                }
            }
            // Populate ARCH
            if (arch)
            {
                // ARCH short names A to E repeat the ANSI ones, so a short name alone does not
                // identify a size across groups.
                width = 9d;
                height = 12d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH A", "A", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_A, true);
                    paperList.Add(temp);
                }
                height = 9d;
                width = 12d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH A (L)", "A", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_AL, false);
                    paperList.Add(temp);
                }
                width = 12d;
                height = 18d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH B", "B", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_B, true);
                    paperList.Add(temp);
                }
                height = 12d;
                width = 18d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH B (L)", "B", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_BL, false);
                    paperList.Add(temp);
                }
                width = 18d;
                height = 24d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH C", "C", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_C, true);
                    paperList.Add(temp);
                }
                height = 18d;
                width = 24d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH C (L)", "C", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_CL, false);
                    paperList.Add(temp);
                }
                width = 24d;
                height = 36d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH D", "D", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_D, true);
                    paperList.Add(temp);
                }
                height = 24d;
                width = 36d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH D (L)", "D", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_DL, false);
                    paperList.Add(temp);
                }
                // Bounds are inclusive: with maxWidthInches exactly 36, ARCH E (36 × 48) still
                // passes the width check.
                width = 36d;
                height = 48d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH E", "E", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_E, true);
                    paperList.Add(temp);
                }
                height = 36d;
                width = 48d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH E (L)", "E", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_EL, false);
                    paperList.Add(temp);
                }
                // ARCH E1 (30 × 42) comes after ARCH E even though it is the smaller of the two.
                width = 30d;
                height = 42d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH E1", "E1", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1, true);
                    paperList.Add(temp);
                }
                height = 30d;
                width = 42d;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "ARCH E1 (L)", "E1", true, width, true, true, height, true, PAPER_GROUP_REF.ARCH, PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1L, false);
                    paperList.Add(temp);
                }
            }
            // Populate JIS B
            if (jisb)
            {
                // JIS B entries run from largest to smallest, B0 first, unlike the ISO group,
                // which starts at A4. Values are millimetres over 25.4; for example
                // 40.55118110236221 × 25.4 = 1030.
                width = 40.55118110236221;
                height = 57.322834645669296;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B0", "B0", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B0, true);
                    paperList.Add(temp);
                }
                height = 40.55118110236221;
                width = 57.322834645669296;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B0 (L)", "B0", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B0L, false);
                    paperList.Add(temp);
                }
                width = 28.661417322834648;
                height = 40.55118110236221;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B1", "B1", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B1, true);
                    paperList.Add(temp);
                }
                height = 28.661417322834648;
                width = 40.55118110236221;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B1 (L)", "B1 L", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B1L, false);
                    paperList.Add(temp);
                }
                width = 20.275590551181104;
                height = 28.661417322834648;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B2", "B2", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B2, true);
                    paperList.Add(temp);
                }
                height = 20.275590551181104;
                width = 28.661417322834648;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B2 (L)", "B2 L", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B2L, false);
                    paperList.Add(temp);
                }
                width = 14.330708661417324;
                height = 20.275590551181104;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B3", "B3", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B3, true);
                    paperList.Add(temp);
                }
                height = 14.330708661417324;
                width = 20.275590551181104;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B3 (L)", "B3 L", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B3L, false);
                    paperList.Add(temp);
                }
                width = 10.118110236220472;
                height = 14.330708661417324;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B4", "B4", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B4, true);
                    paperList.Add(temp);
                }
                height = 10.118110236220472;
                width = 14.330708661417324;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B4 (L)", "B4 L", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B4L, false);
                    paperList.Add(temp);
                }
                // B5 is the smallest JIS B size listed, so a large minWidthInches or
                // minHeightInches drops it first.
                width = 7.165354330708662;
                height = 10.118110236220472;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B5", "B5", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B5, true);
                    paperList.Add(temp);
                }
                height = 7.165354330708662;
                width = 10.118110236220472;
                if (width <= maxWidthInches && height <= maxHeightInches && width >= minWidthInches && height >= minHeightInches)
                {
                    temp = new PaperSizes(index, "B5 (L)", "B5 L", true, width, true, true, height, true, PAPER_GROUP_REF.JIS_B, PAPER_SIZE_REF.PAPER_SIZE_JIS_B5L, false);
                    paperList.Add(temp);
                }
            }

            // Populate CUSTOM
            if (custom)
            {
                // Custom entries skip the min/max size check, so a user-defined size larger than
                // maxWidthInches is still listed.
                var paperGroup = PAPER_GROUP_REF.CUSTOM_GROUP;
                // Six custom slots, each named with the resource text followed by a space and the
                // slot number 1 to 6; slot i reads stored user size i - 1.
                for (int i = 1; i <= 6; ++i)
                {
                    string paperName = Properties.Resources.CustomString + " " + i;
                    // The direct cast throws InvalidCastException if Application.Current is not of
                    // type App. If there is no current application the cast yields null, and the
                    // size calls below then throw NullReferenceException.
                    var paperApp = (App)Application.Current;
                    // Starts as CUSTOM1 so the variable is definitely assigned; every value of i
                    // from 1 to 6 has its own case in the switch.
                    var paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM1;
                    switch (i)
                    {
                        case 1:
                            paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM1;
                            break;
                        case 2:
                            paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM2;
                            break;
                        case 3:
                            paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM3;
                            break;
                        case 4:
                            paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM4;
                            break;
                        case 5:
                            paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM5;
                            break;
                        case 6:
                            paperRef = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM6;
                            break;
                    }

                    // Stored user sizes are divided by 25.4, so they are read as millimetres; a
                    // width of 914.4 gives 36 inches. The length field becomes the entry's height.
                    double widthInch = paperApp.GetUserPaperSize(i - 1).width / 25.4;
                    double lengthInch = paperApp.GetUserPaperSize(i - 1).length / 25.4;
                    // The slot number as a string is the short name, and every custom entry is
                    // flagged portrait, so GetNearestPaperWidth would consider them if custom
                    // sizes were ever included there.
                    temp = new PaperSizes(index, paperName, i.ToString(), true, widthInch, true, true, lengthInch, true, paperGroup, paperRef, true);
                    paperList.Add(temp);
                }
            }
            // Returns the same object held in paperList, so changes the caller makes to the
            // returned list show up in every lookup method.
            return paperList;
        }

        /// <summary>
        /// Returns the paper size in Inches
        /// </summary>
        /// <param name="psRef"> The paper size ref</param>
        /// <param name="width">The width that was returned</param>
        /// <param name="length">The length that was returned</param>
        /// <returns>If the Paper Size was found</returns>
        public bool GetPaperSizeInches(PAPER_SIZE_REF psRef, out double width, out double length)
        {
            // Both outputs are zeroed first, so a miss leaves them at 0.0 together with a false
            // result.
            width = 0.0;
            length = 0.0;
            PaperSizes ps = null;
            // Goes through the reference lookup, so a size that the last populate call filtered
            // out counts as not found.
            ps = getPaperSizes(psRef);    // Get the details of the selected paper
            if (ps == null)
            {
                return false;
            }
            else
            {
                // The length output is the entry's height, so a landscape reference yields the
                // longer side as width; ANSI A (L) gives 11 × 8.5.
                width = ps.getWidthInInches();
                length = ps.getHeightInInches();
                return true;
            }
        }
        // ------------------------------------------------------------
        /// <summary>
        /// This will search on the list for paper names
        /// </summary>
        /// <param name="paperRef">The reference that will be searched</param>
        /// <returns>If there the paper was found</returns>
        public bool isPaperOnList(PAPER_SIZE_REF paperRef)
        {
            //if the list has enough items stated then 
            for (int i = 0; i < paperList.Count(); i++)
            {
                // Compares enum values, so the answer reflects only the entries that the last
                // populate call admitted.
                if (paperRef == paperList[i].paperRef)
                    return true;
            }
            return false;
        }
        // ------------------------------------------------------------
        /// <summary>
        /// Method overload that find the paper based off the string value of a paper
        /// </summary>
        /// <param name="paperName">String type</param>
        /// <returns>if the paper was found</returns>
        public bool isPaperOnList(string paperName)
        {
            // A null name returns false without scanning the list.
            if (paperName != null)
            {
                //if the list has enough items stated then 
                for (int i = 0; i < paperList.Count(); i++)
                {
                    // C# string equality is ordinal and case-sensitive, so "a4" does not match
                    // "A4"; only the full display name is compared, never the short name.
                    if (paperName == paperList[i].getPaperName())
                        return true;
                }
            }
            return false;
        }
        // ------------------------------------------------------------
        /// <summary>
        /// Method to get the index from the list
        /// </summary>
        /// <param name="PaperName"> string</param>
        /// <returns>the index</returns>
        public int getIndex(String PaperName)
        {
            // Returns the ID stored in the first entry with that display name, not that entry's
            // position; getDetails gives the position.
            if (PaperName != null)
            {
                for (int i = 0; i < paperList.Count(); i++)
                {
                    if (PaperName == paperList[i].getPaperName())
                        return paperList[i].getIndex();
                }
            }
            // A null or unknown name also gives 0.
            return 0;
        }
        // ------------------------------------------------------------
        /// <summary>
        /// This method search for the information with the string
        /// </summary>
        /// <param name="PaperName">String that will survey</param>
        /// <returns>the index</returns>
        public int getDetails(String PaperName)
        {
            // Returns the position of the first entry whose display name matches, a value that
            // getPaperSizes(int) accepts directly.
            if (PaperName != null)
            {
                for (int i = 0; i < paperList.Count(); i++)
                {
                    if (PaperName == paperList[i].getPaperName())
                    {
                        return i;
                    }
                }
            }
            // A miss returns 0, the same value as a match at position 0, so getPaperSizes(string)
            // with an unknown name returns the first entry whenever the list is not empty.
            return 0;
        }
        // ------------------------------------------------------------
        /// <summary>
        /// This method will request a paper size, get the methods, and return the object
        /// </summary>
        /// <param name="psr">the paper size reference</param>
        /// <returns>the object paperSize</returns>
        public PaperSizes getPaperSizes(PAPER_SIZE_REF psr)
        {
            // Stays null when no entry carries the reference, which GetPaperSizeInches turns into
            // a false result.
            PaperSizes ps = null;
            for (int i = 0; i < paperList.Count(); i++)
            {
                // The loop does not stop at a match, so if a reference appeared twice the later
                // entry would be returned.
                if (psr == paperList[i].paperRef)
                    ps = paperList[i];
            }
            return ps;
        }
        // ------------------------------------------------------------
        public PaperSizes getPaperSizes(string name)
        {
            // Resolves the name to a position and then to the entry; an empty list yields null
            // because position 0 fails the range check.
            return getPaperSizes(getDetails(name));
        }

        public PaperSizes getPaperSizes(int index)
        {
            // Only the upper bound is checked; a negative index reaches the List indexer, which
            // throws ArgumentOutOfRangeException.
            if (index < paperList.Count())
                return paperList[index];
            return null;
        }
        // ------------------------------------------------------------
        /// <summary>
        /// Delete the entire paper list.
        /// </summary>
        public void DeletePaperList()
        {
            // The count is taken once before removal, and the loop runs from the end so that
            // Remove shrinking the list does not move entries not yet visited.
            var count = paperList.Count();
            if (paperList != null && paperList.Count() != 0)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    // Entries whose display name is the empty string are kept. Every other entry
                    // is fetched by position and removed through List.Remove, which matches the
                    // first element equal to that object.
                    if (paperList[i].getPaperName() != "")
                        paperList.Remove(getPaperSizes(i));
                }
            }
        }
        // ------------------------------------------------------------
        /// <summary>
        /// Get the size of the list
        /// </summary>
        /// <returns>count</returns>
        public int getPaperCount()
        {
            // Reads paperList directly, so it needs a prior populate call.
            var count = paperList.Count();
            return count;
        }

        /// <summary>
        /// Get the nearest paper width
        /// </summary>
        /// <param name="widthInches">Width in inches</param>
        /// <param name="toleranceInches">Matching tolerance</param>
        /// <param name="iso">Uses the ISO size?</param>
        /// <param name="ansi">Uses the ANSI size?</param>
        /// <param name="arch">Uses the ARCH size?</param>
        /// <param name="jisb">Uses the JIS B size?</param>
        /// <returns>Value (found/not-found), the pocket, the width found on the pocket</returns>
        public Tuple<bool, int, double> GetNearestPaperWidth(double widthInches, double toleranceInches, bool iso, bool ansi, bool arch, bool jisb)
        {
            // The default result (false, 0, 0.0) is returned when no portrait entry lies within
            // tolerance.
            Tuple<bool, int, double> foundRes = new Tuple<bool, int, double>(false, 0, 0.0);
            // These writes persist on the object after the call, and the populate call below
            // replaces paperList, so the caller's earlier list and maximum bounds are lost; the
            // minimum bounds keep their current values and still filter the sizes searched.
            maxWidthInches = 200;
            maxHeightInches = 200;
            // Auto and custom groups are left out, so only standard sizes from the enabled groups
            // take part.
            populatePaperSizeList(false, iso, ansi, arch, jisb, false); // Load the combo from the list
            // Any difference smaller than toleranceInches beats this starting value as long as
            // toleranceInches is at most 1000.
            double widthDiff = 1000;
            for (int i = 0; i < paperList.Count; ++i)
            {
                // Landscape entries are skipped, so only portrait widths, the shorter side of each
                // size, are matched.
                if (paperList[i].isPortrait == false)
                {
                    continue;
                }

                // Absolute difference, so sizes slightly narrower and slightly wider than the
                // requested width compete equally.
                double difference = Math.Abs(paperList[i].getWidthInInches() - widthInches);
                // A candidate must be strictly within tolerance and strictly closer than the best
                // so far, so on a tie the earlier entry is kept. With widthInches 11.7, tolerance
                // 0.5 and ISO only, A4 differs by 3.43 and is skipped, A3 differs by about 0.007
                // and is taken, and A2 differs by 4.84 and is skipped.
                if (difference < toleranceInches && widthDiff > difference)
                {
                    // The middle value is the position in the rebuilt paperList, not the entry ID;
                    // with ISO only and both minimums at most 8.27 inches, A3 is at position 2,
                    // after A4 and A4 (L).
                    foundRes = new Tuple<bool, int, double>(true, i, paperList[i].getWidthInInches());
                    widthDiff = difference;
                }
            }
            return foundRes;
        }

        // ------------------------------------------------------------
        /// <summary>
        /// This method is here to change the orientation of the paper,
        /// the main way to do this is swapping the width for the height 
        /// </summary>
        /// <param name="pr">The Paper Size reference</param>
        /// <returns>paper reference</returns>
        public PAPER_SIZE_REF ChangeOrientation(PAPER_SIZE_REF pr)
        {
            // An empty list returns the auto size before the switch is consulted.
            var count = paperList.Count();
            PAPER_SIZE_REF prNew = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            if (count == 0)
            {
                prNew = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                return prNew;
            }
            // Each standard size maps to its other orientation in both directions; auto,
            // full-width and custom references map to themselves, and any reference without a case
            // keeps the initial auto value.
            switch (pr)
            {
                case PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A0:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A0L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A0L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A0;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A1:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A1L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A1L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A1;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A2:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A2L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A2L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A2;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A3:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A3L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A3L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A3;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A4:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A4L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_A4L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_A4;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_B0:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_B0L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_B0L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_B0;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_A:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_AL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_AL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_A;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_B:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_BL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_BL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_B;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_C:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_CL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_CL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_C;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_D:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_DL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_DL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_D;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_E:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_EL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_EL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_E;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_Eplus:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_EplusL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ANSI_EplusL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ANSI_Eplus;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_A:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_AL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_AL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_A;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_B:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_BL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_BL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_B;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_C:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_CL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_CL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_C;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_D:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_DL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_DL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_D;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_E:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_EL;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_EL:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_E;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_30X42:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_42X30;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_ARCH_42X30:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_ARCH_30X42;
                    break;
                // Custom sizes have no rotated counterpart, so each maps to itself.
                case PAPER_SIZE_REF.PAPER_SIZE_CUSTOM1:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM1;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_CUSTOM2:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM2;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_CUSTOM3:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM3;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_CUSTOM4:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM4;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_CUSTOM5:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM5;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_CUSTOM6:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_CUSTOM6;
                    break;
                // JIS B sizes map between portrait and landscape in both directions.
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B0:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B0L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B1:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B1L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B2:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B2L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B3:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B3L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B4:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B4L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B5:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B5L;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B0L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B0;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B1L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B1;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B2L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B2;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B3L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B3;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B4L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B4;
                    break;
                case PAPER_SIZE_REF.PAPER_SIZE_JIS_B5L:
                    prNew = PAPER_SIZE_REF.PAPER_SIZE_JIS_B5;
                    break;
            }
            // The rotated reference must be on the current list. With maxWidthInches 11, A4 maps
            // to A4 (L), which was filtered out, so the auto size is returned; auto is returned
            // even when the auto entries themselves were not populated.
            if (isPaperOnList(prNew) == false)
            {
                prNew = PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE;
            }
            return prNew;
        }

        /// <summary>
        /// This is a class that creates the papper list based of the name, width and height.
        /// </summary>
        public class PaperSizes
        {
            /// <summary>
            /// Set from the constructor's index argument and returned by getIndex; it is separate
            /// from the entry's position in paperList.
            /// </summary>
            public int ID;
            /// <summary>
            /// The full display name and the only field that the name lookups compare.
            /// </summary>
            public string paperName;
            /// <summary>
            /// Every entry built by populatePaperSizeList sets this and the other has/fixed flags
            /// to true; they are reached only through their getters and setters.
            /// </summary>
            private bool hasWidth;
            /// <summary>
            /// For landscape entries this holds the longer side, because populate swaps the values
            /// before construction.
            /// </summary>
            private double widthInInches;
            private bool fixedWidth;
            private bool hasHeight;
            private double heightInInches;
            private bool fixedHeight;
            /// <summary>
            /// The key used by getPaperSizes(PAPER_SIZE_REF), isPaperOnList(PAPER_SIZE_REF) and
            /// ChangeOrientation.
            /// </summary>
            public PAPER_SIZE_REF paperRef;
            /// <summary>
            /// Records which enabled group produced the entry, such as ISO, ANSI, ARCH, JIS B, auto
            /// or custom.
            /// </summary>
            public PAPER_GROUP_REF groupRef;
            /// <summary>
            /// Not unique: ANSI and ARCH share A to E, and custom entries use "1" to "6".
            /// </summary>
            public string shortName;
            /// <summary>
            /// False only for the landscape standard entries; auto and custom entries are built as
            /// portrait.
            /// </summary>
            public bool isPortrait;

            // ------------------------------------------------------------
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="index">index of the list</param>
            /// <param name="name">name of the paper</param>
            /// <param name="sName">short name</param>
            /// <param name="ifWidth">if the width is going to be consider</param>
            /// <param name="width">the actual width of the paper</param>
            /// <param name="ifFixedWidth">indicate if the width is fixed</param>
            /// <param name="ifHeight">if the height is going to be consider</param>
            /// <param name="height">the actual height of the paper</param>
            /// <param name="ifFixedHeight">indicate if the height is fixed</param>
            public PaperSizes(int index, string name, string sName, bool ifWidth, double width, bool ifFixedWidth, bool ifHeight, double height, bool ifFixedHeight,
                                PAPER_GROUP_REF groupReference, PAPER_SIZE_REF paperReference, bool portrait)
            {
                // Parameters come in the order width flag, width, fixed-width flag, height flag,
                // height, fixed-height flag, so swapping the width and height arguments compiles
                // and simply rotates the stored size.
                this.ID = index;
                this.paperName = name;
                this.hasWidth = ifWidth;
                this.hasHeight = ifHeight;
                this.widthInInches = width;
                this.heightInInches = height;
                this.fixedWidth = ifFixedWidth;
                this.fixedHeight = ifFixedHeight;
                this.paperRef = paperReference;
                this.groupRef = groupReference;
                this.shortName = sName;
                this.isPortrait = portrait;
            }
            // ------------------------------------------------------------
            /// <summary>
            /// Creates a new paper (or option) on the list given the information
            /// </summary>
            /// <param name="index">index of the list</param>
            /// <param name="name">name of the paper</param>
            /// <param name="ifWidth">if the width is going to be consider</param>
            /// <param name="width">the actual width of the paper</param>
            /// <param name="ifFixedWidth">indicate if the width is fixed</param>
            /// <param name="ifFixedHeight">indicate if the height is fixed</param>
            /// <param name="ifHeight">if the height is going to be consider</param>
            /// <param name="height">the actual height of the paper</param>
            public void AddNewPaper(int index, string name, string shortName, bool ifWidth, double width, bool ifFixedWidth, bool ifHeight, double height, bool ifFixedHeight, PAPER_GROUP_REF groupRef, PAPER_SIZE_REF paperRef,
                bool isProtrait)
            {
                if ((width >= PaperSizesList.MIN_SCAN_WIDTH_INCHES) && (height >= PaperSizesList.MIN_SCAN_HEIGHT_INCHES))
                {
                    new PaperSizes(index, name, shortName, ifWidth, width, ifFixedWidth, ifHeight, height, ifFixedHeight, groupRef, paperRef, isProtrait);
                }
            }
            // returning the paper name
            public string getPaperName()
            {
                // Returns the name that isPaperOnList, getIndex and getDetails compare against.
                return this.paperName;
            }

            /// <summary>
            /// Returns the short name; no lookup in this class searches by it.
            /// </summary>
            public string getShortPaperName()
            {
                return this.shortName;
            }
            // setting the paper name 
            public void setPaperName(string value)
            {
                // Renaming changes what the name lookups match, and an empty name makes
                // DeletePaperList keep the entry.
                this.paperName = value;
            }
            // getting the paper index
            public int getIndex()
            {
                return this.ID;
            }
            // setting the paper index
            public void setIndex(int value)
            {
                // Changes only the stored ID, not the entry's position in paperList.
                this.ID = value;
            }
            // Returning if the paper has width
            public bool getHasWidth()
            {
                return this.hasWidth;
            }
            // setting the paper has width
            public void setHasWidth(bool value)
            {
                this.hasWidth = value;
            }
            // Returning if the paper has height
            public bool getHasHeight()
            {
                return this.hasHeight;
            }
            // setting the paper has height
            public void setHasHeight(bool value)
            {
                this.hasHeight = value;
            }
            // getting if the width is fixed
            public bool getFixedWidth()
            {
                return this.fixedWidth;
            }
            // setting if the width is fixed
            public void setFixedWidth(bool value)
            {
                this.fixedWidth = value;
            }
            // getting if the height is fixed
            public bool getFixedHeight()
            {
                return this.fixedHeight;
            }
            // setting if the height is fixed
            public void setFixedHeight(bool value)
            {
                this.fixedHeight = value;
            }
            // getting the paper's width value
            public double getWidthInInches()
            {
                // For the auto entries this is 0; for the full-width entry it is the
                // maxWidthInches value at build time.
                return this.widthInInches;
            }
            // setting the paper's width value
            public void setWidthInInches(double value)
            {
                // A new width affects GetPaperSizeInches and GetNearestPaperWidth, but the min/max
                // check is not rerun, because it happens only while the list is built.
                this.widthInInches = value;
            }
            // getting the paper's height value
            public double getHeightInInches()
            {
                // Returns the stored height, which is 0 for the auto entries and the full-width
                // entry.
                return this.heightInInches;
            }
            // setting the paper's height value
            public void setHeightInInches(double value)
            {
                // As with the width setter, the new height bypasses the min/max bounds until the
                // list is rebuilt.
                this.heightInInches = value;
            }
        }
    }
}
