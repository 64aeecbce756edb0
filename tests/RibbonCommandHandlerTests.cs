/*
 * Checks that the ribbon command handler sends "_ATST " to the active drawing for just one of
 * three calls. The stub command line writes to the console, so the test captures console output.
 */
namespace GaltaVik.Tests
{
    using System;
    using System.IO;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.Windows;
    using Xunit;

    public class RibbonCommandHandlerTests
    {
        [Fact]
        public void ClickOnThePlugInsButtonSendsAtstToTheActiveDrawingOnce()
        {
            // Add makes the new drawing the active one, so the handler has a drawing to send to.
            Application.DocumentManager.Add("acad.dwt");
            var handler = new UniversalLoader.RibbonCommandHandler();
            TextWriter console = Console.Out;
            var commandLine = new StringWriter();
            Console.SetOut(commandLine);
            try
            {
                // A null parameter and a foreign button id are expected to write nothing.
                handler.Execute(null);
                handler.Execute(new RibbonButton { Id = "OTHER_BTN_ID" });
                handler.Execute(new RibbonButton { Id = "ATST_BTN_ID1" });
            }
            finally
            {
                // Restored in finally so that an exception from Execute does not leave later
                // output captured.
                Console.SetOut(console);
            }

            Assert.Equal("Command: _ATST " + Environment.NewLine, commandLine.ToString());
        }
    }
}
