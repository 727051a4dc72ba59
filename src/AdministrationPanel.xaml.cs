/*
 * Builds the administration panel: the constructor gets an NLog logger, builds the XAML tree, then
 * applies localized strings to the layout and the enrollment tab. Failures while getting the
 * logger or loading strings are swallowed, so they do not stop construction and the panel keeps
 * whatever text the XAML holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TrueSuite.ENRL;
using TrueSuite.EDS;
using TrueSuite.OAE.Stub;
using System.Windows.Threading;
using TrueSuite.TBAUtilities;
using TrueSuite.SharedResources;
using NLog;






namespace TrueSuite.FPR
{
    public partial class AdministrationPanel : UserControl
    {
        public ApplicationShell shell;
        private Logger m_objLogger;
  
        public AdministrationPanel()
        {
            try
            {
                this.m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                // A null logger is the agreed no-logging state, and every later log call checks
                // for it before use.
                this.m_objLogger = null;
            }

            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Entering");
            }
            InitializeComponent();
            try
            {
                // Strings can only be applied after InitializeComponent, because LayoutRoot and
                // TabEnrollment exist only once the XAML is built.
                TBAUtilities.ProjectGlobal.LoadStrings(this.LayoutRoot);
                Mui.SetString(this.TabEnrollment, 185);
            }
            catch (Exception)
            {
            }
        }
    }
}
