// Stand-in for the AutoCAD host's API (Autodesk.AutoCAD.ApplicationServices): not the host, only what the plug-in calls.
namespace Autodesk.AutoCAD.ApplicationServices
{
    using System;

    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    /// <summary>
    /// The open drawings.
    /// </summary>
    public class DocumentCollection
    {
        public event DocumentCollectionEventHandler DocumentCreated;

        public int Count { get; private set; }

        public Document MdiActiveDocument { get; private set; }

        /// <summary>
        /// Opens a new drawing and makes it the active one. The template is not read here.
        /// </summary>
        public Document Add(string templateFileName)
        {
            Count++;
            MdiActiveDocument = new Document();
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            return MdiActiveDocument;
        }
    }

    public class Document
    {
        /// <summary>
        /// Hands the string to the drawing's command line, which here is the console.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.WriteLine($"Command: {command}");
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    using System;

    public static class Application
    {
        /// <summary>
        /// The host's version; the host sets it.
        /// </summary>
        public static Version Version { get; set; }
    }
}
