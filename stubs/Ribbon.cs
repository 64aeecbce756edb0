// Stand-in for the AutoCAD host's ribbon API (Autodesk.AutoCAD.Ribbon, Autodesk.Windows): not the host, only what
// the plug-in calls. Image, LargeImage and Orientation are typed object so that no WPF type is needed here.
namespace Autodesk.AutoCAD.Ribbon
{
    using System;
    using Autodesk.Windows;

    public static class RibbonServices
    {
        /// <summary>
        /// Null until the host has made its ribbon.
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        public static event EventHandler RibbonPaletteSetCreated;

        /// <summary>
        /// Makes the palette set with an empty ribbon, as the host does at start.
        /// </summary>
        public static void CreateRibbonPaletteSet()
        {
            RibbonPaletteSet = new RibbonPaletteSet();
            RibbonPaletteSetCreated?.Invoke(null, EventArgs.Empty);
        }
    }

    public class RibbonPaletteSet
    {
        public RibbonControl RibbonControl { get; } = new RibbonControl();

        public event EventHandler WorkspaceLoaded;

        /// <summary>
        /// A workspace was loaded.
        /// </summary>
        public void LoadWorkspace()
        {
            WorkspaceLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Autodesk.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(tab => tab.Id == id);
        }

        public RibbonPanel FindPanel(string id, bool searchActiveTabOnly)
        {
            return Tabs.Where(tab => tab.IsActive || !searchActiveTabOnly)
                .SelectMany(tab => tab.Panels)
                .FirstOrDefault(panel => panel.Source?.Id == id);
        }
    }

    public class RibbonTab
    {
        private readonly Collection<string> m_Aliases = new Collection<string>();

        public string Title { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        /// <summary>
        /// The tab's live alias collection, such as "ID_ADDINSTAB" for the Add-ins tab.
        /// </summary>
        public Collection<string> GetAlias()
        {
            return m_Aliases;
        }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public List<RibbonButton> Items { get; } = new List<RibbonButton>();
    }

    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public class RibbonButton
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
        public object Orientation { get; set; }
        public RibbonItemSize Size { get; set; }
        public ICommand CommandHandler { get; set; }
        public object ToolTip { get; set; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public string Command { get; set; }
        public string Content { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
    }
}
