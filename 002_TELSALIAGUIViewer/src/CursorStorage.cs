/*
 * Loads custom cursor files from a directory into a per-type table and hands out a WPF Cursor for
 * a ViewerCursorType. Files are read when the object is built and again whenever CursorDirectory
 * changes to a different path. Lookup returns a loaded file first and otherwise falls back to the
 * matching built-in WPF cursor. ForcedCursor, when set, replaces whatever type the caller asks
 * for.
 */
using TELSALIA.GUI.Viewer.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;

namespace TELSALIA.GUI.Viewer
{
    public class CursorStorage
    {
        private bool disposed = false;
        /// <summary>
        /// Holds only cursors built from files that existed at load time, so a type with no .cur
        /// file has no entry here and Lookup uses the built-in cursor for it.
        /// </summary>
        private readonly Dictionary<ViewerCursorType, Cursor> lookup = new Dictionary<ViewerCursorType, Cursor>();
        /// <summary>
        /// Defaults to a "Cursors" folder under the application's base directory.
        /// </summary>
        private string cursorDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cursors");

        public CursorStorage()
        {
            FillLookup();
        }

        /// <summary>
        /// The finalizer passes false, so the loaded cursors are not disposed on that path; only
        /// the empty unmanaged step runs.
        /// </summary>
        ~CursorStorage()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes every call after the first a no-op.
            if (!disposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }

                DisposeUnmanagedResources();
                disposed = true;
            }
        }

        private void DisposeManagedResources()
        {
            ClearLookup();
        }

        private void DisposeUnmanagedResources()
        {
        }

        public ViewerCursorType? ForcedCursor { get; set; }

        /// <summary>
        /// Changing the path disposes and reloads every file-based cursor. The path comparison
        /// ignores case, so setting the same path with different casing does not reload anything.
        /// </summary>
        public string CursorDirectory
        {
            get
            {
                return cursorDirectory;
            }

            set
            {
                if (!cursorDirectory.Equals(value, System.StringComparison.OrdinalIgnoreCase))
                {
                    cursorDirectory = value;
                    ClearLookup();
                    FillLookup();
                }
            }
        }


        /// <summary>
        /// Each cursor is disposed before the table is emptied, so a Cursor returned earlier by
        /// Lookup must not be used after a directory change or Dispose.
        /// </summary>
        private void ClearLookup()
        {
            foreach (ViewerCursorType key in lookup.Keys)
            {
                lookup[key].Dispose();
            }
            lookup.Clear();
        }

        /// <summary>
        /// Only these ten types can come from a file; AppStarting and None always resolve to
        /// built-in cursors.
        /// </summary>
        private void FillLookup()
        {
            AddToLookupIfFound(ViewerCursorType.Arrow, Path.Combine(cursorDirectory, "Arrow.cur"));
            AddToLookupIfFound(ViewerCursorType.Wait, Path.Combine(cursorDirectory, "Wait.cur"));
            AddToLookupIfFound(ViewerCursorType.Cross, Path.Combine(cursorDirectory, "Cross.cur"));
            AddToLookupIfFound(ViewerCursorType.SizeAll, Path.Combine(cursorDirectory, "SizeAll.cur"));
            AddToLookupIfFound(ViewerCursorType.SizeNWSE, Path.Combine(cursorDirectory, "SizeNWSE.cur"));
            AddToLookupIfFound(ViewerCursorType.SizeNESW, Path.Combine(cursorDirectory, "SizeNESW.cur"));
            AddToLookupIfFound(ViewerCursorType.SizeWE, Path.Combine(cursorDirectory, "SizeWE.cur"));
            AddToLookupIfFound(ViewerCursorType.SizeNS, Path.Combine(cursorDirectory, "SizeNS.cur"));
            AddToLookupIfFound(ViewerCursorType.Hand, Path.Combine(cursorDirectory, "Hand.cur"));
            AddToLookupIfFound(ViewerCursorType.ColorPicker, Path.Combine(cursorDirectory, "ColorPicker.cur"));
        }

        private void AddToLookupIfFound(ViewerCursorType cursor, string path)
        {
            if (File.Exists(path))
            {
                // The indexer overwrites rather than adds, so filling twice without clearing does
                // not throw on duplicate keys.
                lookup[cursor] = new Cursor(path);
            }
        }

        /// <summary>
        /// ForcedCursor is applied first, so even a forced type without a file falls back
        /// correctly. For example, with no ColorPicker.cur present, ColorPicker yields the built-in
        /// Cross cursor, and any type not listed yields Arrow.
        /// </summary>
        internal Cursor Lookup(ViewerCursorType cursor)
        {
            if (ForcedCursor.HasValue)
            {
                cursor = ForcedCursor.Value;
            }

            if (lookup.ContainsKey(cursor))
            {
                return lookup[cursor];
            }
            switch (cursor)
            {
                case ViewerCursorType.AppStarting:
                    return Cursors.AppStarting;
                case ViewerCursorType.Arrow:
                    return Cursors.Arrow;
                case ViewerCursorType.Wait:
                    return Cursors.Wait;
                case ViewerCursorType.Cross:
                    return Cursors.Cross;
                case ViewerCursorType.SizeAll:
                    return Cursors.SizeAll;
                case ViewerCursorType.SizeNWSE:
                    return Cursors.SizeNWSE;
                case ViewerCursorType.SizeNESW:
                    return Cursors.SizeNESW;
                case ViewerCursorType.SizeWE:
                    return Cursors.SizeWE;
                case ViewerCursorType.SizeNS:
                    return Cursors.SizeNS;
                case ViewerCursorType.Hand:
                    return Cursors.Hand;
                case ViewerCursorType.None:
                    return Cursors.None;
                case ViewerCursorType.ColorPicker:
                    return Cursors.Cross;
                default:
                    return Cursors.Arrow;
            }
        }
    }
}
