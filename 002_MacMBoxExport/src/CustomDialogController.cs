/*
 * A view controller that the Objective-C runtime can create by the name CustomDialogController
 * through its handle constructor. Whoever presents it must set Presentor first.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Linq;

namespace MacMBoxExport
{
    [Register("CustomDialogController")]
    public class CustomDialogController : NSViewController
    {
        private NSViewController _presentor;

        // Called when created from unmanaged code
        public CustomDialogController(IntPtr handle) : base(handle)
        {

        }

        public NSViewController Presentor
        {
            get { return _presentor; }
            set { _presentor = value; }
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
        }

        /// <summary>
        /// The button click dismisses this controller through Presentor, so Presentor must be set
        /// before the dialog is clicked.
        /// </summary>
        [Action("ButtonClick:")]
        private void ButtonClick(NSObject sender) => Presentor.DismissViewController(this);

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
