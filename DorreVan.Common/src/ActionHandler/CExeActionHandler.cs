/*
 * Action handler for the "exe" type that passes its parameter, unchanged, to
 * UniversalLauncher.Instance.Launch. Any failure is rethrown as an HPApplicationException with
 * Error severity. It reuses the original message and keeps the original exception as its inner
 * exception, so ExecuteAsync reports false.
 */
using System;
using System.ComponentModel;
using System.Windows;

using IXVEVO.DALRITO.DorreVan.Utility;

using System.Runtime.CompilerServices;



using DorreVan.Common.Interfaces;

namespace DorreVan.Common.ActionHandler
{
    public class CExeActionHandler : ActionHandlerBase
    {
        public const string ACTION_TYPE = "exe";

        #region IActionHandler members
        public override string ActionType
        {
            get
            {
                return ACTION_TYPE;
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                UniversalLauncher.Instance.Launch(parameter);
            }
            catch (Exception ex)
            {
                throw new HPApplicationException(
                        ex.Message,
                        "IXVEVO Application Exception",
                        ExceptionSeverity.Error,
                        ex);
            }
        }
        #endregion

        /// <summary>
        /// Returns true only for a Win32Exception whose native error code is 1223. Any other
        /// exception, or null, gives false.
        /// </summary>
        private bool IsUserCanceled(Exception e)
        {
            Win32Exception w32e = e as Win32Exception;
            if (w32e != null && w32e.NativeErrorCode == 1223)
            {
                return true;
            }
            return false;
        }
    }
}
