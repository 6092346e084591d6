/*
 * Starts the Cocoa application and supplies a delegate that asks the user to confirm quitting, as
 * a sheet on the main window when one exists, otherwise as a blocking modal alert.
 */
using AppKit;
using Foundation;


namespace MacMBoxExport{
	static class MainClass{
		
		static void Main(string[] args){
			NSApplication.Init();
			NSApplication.Main(args);
		}	

	}

	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		// This method is invoked when the application has loaded its UI and is ready to run
		public override void DidFinishLaunching (NSNotification notification)
		{
		}
		public override void WillTerminate (NSNotification notification)
		{
		}

		// This method is invoked when a user wants to quit the application
		public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) {
            // A quit confirmed through the sheet comes back here through Terminate, and this flag
            // lets it pass without asking again.
            if (ConstantsDll._quitConfirmed) return NSApplicationTerminateReply.Now;

            var dlg = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = "Exit Application", InformativeText = "Are you sure, you want to exit the application?", Icon = NSImage.ImageNamed(NSImageName.DotMac) };
            dlg.AddButton("No");
            dlg.AddButton("Exit");

            var window = NSApplication.SharedApplication.MainWindow;

            if (window == null) {
                // AppKit numbers alert buttons from 1000 in the order they were added, so 1001 is
                // Exit.
                if (dlg.RunModal() == 1001) return NSApplicationTerminateReply.Now;
                return NSApplicationTerminateReply.Cancel;
            }
            // The sheet answers later, so quitting is cancelled for now; on Exit the flag is set
            // before Terminate so that the repeated request succeeds.
            dlg.BeginSheet(window, (response) => {
                if ((int)response == 1001) {
                    ConstantsDll._quitConfirmed = true;
                    NSApplication.SharedApplication.Terminate(this);
                }
            });
            return NSApplicationTerminateReply.Cancel;
        }
	}


}
