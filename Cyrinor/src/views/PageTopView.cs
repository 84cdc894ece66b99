/*
 * Shows a cntTop control as its content and writes messages into that control's lblMessage label,
 * ignoring the log level; the control field is static.
 */
using NLog;
using System;
using Cyrinor.controls;
using Xamarin.Forms;
using static Cyrinor.Enumeration;
namespace Cyrinor.views
{
    public class PageTopView : ContentView 
    {
		
		 static cntTop 	myCntTop=null;
		 
		public PageTopView(cntTop control) {
			
			myCntTop = control;
			base.Content=myCntTop;

       	}
		
		public void SetMessage(LOG_LEVEL eLog, String sLog){
			myCntTop.lblMessage.Text = sLog;
		}
		
    }
}
