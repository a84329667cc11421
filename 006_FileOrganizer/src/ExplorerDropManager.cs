using FileOrganizer.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.IO;

namespace FileOrganizer
{
    /// <summary>
    /// Finds where a drag out of the incoming view was dropped in Explorer: while a drag item is set,
    /// the fixed drives are watched for the marker file the view drags (named with DRAG_SOURCE_PREFIX);
    /// the folder it lands in is published as a FileDropEvent and the marker removed.
    /// </summary>
    public class ExplorerDropManager
    {
        public readonly string DRAG_SOURCE_PREFIX = "~norrilor~";

        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        private object dragItem;

        [Dependency]
        public IEventAggregator EventService { get; set; }

        public object objDragItem
        {
            get { return dragItem; }
            set
            {
                dragItem = value;
                if (value != null && watchers.Count == 0) watch();
            }
        }

        private void watch()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady) continue;
                var watcher = new FileSystemWatcher(drive.RootDirectory.FullName, DRAG_SOURCE_PREFIX + "*")
                {
                    IncludeSubdirectories = true,
                    NotifyFilter = NotifyFilters.FileName,
                };
                watcher.Created += dropped;
                watcher.Renamed += dropped;
                watcher.EnableRaisingEvents = true;
                watchers.Add(watcher);
            }
        }

        private void dropped(object sender, FileSystemEventArgs e)
        {
            if (dragItem == null || Path.GetDirectoryName(e.FullPath) == Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar)) return;
            dragItem = null;
            try { File.Delete(e.FullPath); } catch (IOException) { }
            EventService.GetEvent<FileDropEvent>().Publish(Path.GetDirectoryName(e.FullPath));
        }

        public void ClearFileWatchers()
        {
            watchers.ForEach(x => x.Dispose());
            watchers.Clear();
        }
    }
}
