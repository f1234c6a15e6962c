/*
 * Hooks the application start, application end, unhandled-error, session start and session end
 * events. Every handler body is empty, so none of these events runs any code of its own here.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace BririRen
{
    public class Global : System.Web.HttpApplication
    {
        private void Application_Start(object sender, EventArgs e)
        {
        } //Application_Start

        private void Application_End(object sender, EventArgs e)
        {
        } //Application_End

        private void Application_Error(object sender, EventArgs e)
        {
        } //Application_Error

        private void Session_Start(object sender, EventArgs e)
        {
        } //Session_Start

        private void Session_End(object sender, EventArgs e)
        {
        } //Session_End
    } //Global
}
