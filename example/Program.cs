namespace GaltaVik.Example
{
    using System;
    using System.Linq;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Ribbon;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.Windows;

    /// <summary>
    /// Does the host's part with the stand-in in stubs/: loads the plug-in, opens a drawing and clicks its button.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The host's language (an LCID, 1049 for Russian) and version.
            SystemObjects.DynamicLinker.ProductLcid = args.Length > 0 ? int.Parse(args[0]) : 1033;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Version = new Version(24, 0);

            // The host's ribbon, with its Add-ins tab.
            RibbonServices.CreateRibbonPaletteSet();
            RibbonControl ribbon = RibbonServices.RibbonPaletteSet.RibbonControl;
            RibbonTab addIns = new() { Title = "Add-ins", Name = "Add-ins" };
            addIns.GetAlias().Add("ID_ADDINSTAB");
            ribbon.Tabs.Add(addIns);

            // NETLOAD.
            IExtensionApplication plugIn = new UniversalLoader();
            plugIn.Initialize();

            Application.DocumentManager.Add("acad.dwt");

            RibbonPanel panel = ribbon.FindPanel("ID_VALLEVEX_ATST", false);
            RibbonTab tab = ribbon.Tabs.First(t => t.Panels.Contains(panel));
            RibbonButton button = panel.Source.Items[0];
            RibbonToolTip toolTip = (RibbonToolTip)button.ToolTip;
            Console.WriteLine($"Tab: {tab.Title}");
            Console.WriteLine($"Button: {button.Text}");
            Console.WriteLine($"Tooltip: {toolTip.Command} - {toolTip.Content}");
            button.CommandHandler.Execute(button);

            plugIn.Terminate();
        }
    }
}
