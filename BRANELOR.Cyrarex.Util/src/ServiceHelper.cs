/*
 * Controls a Windows service on the local machine by name and reports each outcome as an
 * ErrorCodes value rather than an exception. Each public method builds its own ServiceController
 * through CreateServiceControllerInstance, acts on it, then closes it in a finally block, so no
 * controller is shared between calls. StopService and StartService only send a command and return
 * without waiting. A caller that needs the final state follows them with WaitForServiceToStop or
 * WaitForServiceToStart, which block for up to 60 seconds. A service caught in a pending state
 * makes the command methods return a pending code without acting.
 */
using System;
using System.ServiceProcess;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// This class is to provide the utility to 
    ///  control the Service
    /// </summary>
    public class ServiceHelper
    {
        #region Public methods

        /// <summary>
        /// Stop a windows service
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>Error code</returns>
        public static ErrorCodes StopService(string serviceName)
        {
            ServiceController serviceController;
            ErrorCodes errorCode = CreateServiceControllerInstance(serviceName, out serviceController);

            // On failure the controller is null, so returning here keeps the switch below from
            // dereferencing it.
            if (ErrorCodes.Success != errorCode)
                return errorCode;

            try
            {
                // Stopped and StopPending have no case, so they skip the switch and report Success
                // without sending any command. A status query that throws is caught below as
                // StopCommandFailed.
                switch (serviceController.Status)
                {
                    case ServiceControllerStatus.Running:
                    case ServiceControllerStatus.Paused:
                        // Stop only sends the command. The service may still be StopPending when
                        // Success is returned.
                        serviceController.Stop();
                        break;

                    case ServiceControllerStatus.ContinuePending:
                        return ErrorCodes.ServicePendingContinue;

                    case ServiceControllerStatus.StartPending:
                        return ErrorCodes.ServicePendingStart;

                    case ServiceControllerStatus.PausePending:
                        return ErrorCodes.ServicePendingPause;
                }
            }
            catch
            {
                // Any exception from reading Status or from Stop ends up here, whatever its type.
                return ErrorCodes.StopCommandFailed;
            }
            finally
            {
                // Runs on every path, including the returns inside the switch and the catch, so
                // the controller is released each time.
                serviceController.Close();
            }

            return ErrorCodes.Success;
        }

        /// <summary>
        /// Start a windows service
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>Error code</returns>
        public static ErrorCodes StartService(string serviceName)
        {
            ServiceController serviceController;
            ErrorCodes errorCode = CreateServiceControllerInstance(serviceName, out serviceController);

            if (ErrorCodes.Success != errorCode)
                return errorCode;

            try
            {
                // Running, StartPending and ContinuePending have no case, so they fall through to
                // Success without acting.
                switch (serviceController.Status)
                {
                    case ServiceControllerStatus.Stopped:
                        serviceController.Start();
                        break;

                    case ServiceControllerStatus.Paused:
                        // A paused service is resumed with Continue, because Start does not apply
                        // to it.
                        serviceController.Continue();
                        break;

                    case ServiceControllerStatus.StopPending:
                        return ErrorCodes.ServicePendingStop;

                    case ServiceControllerStatus.PausePending:
                        return ErrorCodes.ServicePendingPause;
                }
            }
            catch
            {
                return ErrorCodes.StartCommandFailed;
            }
            finally
            {
                serviceController.Close();
            }

            return ErrorCodes.Success;
        }

        /// <summary>
        /// Wait for the service to reach the Running state
        /// </summary>
        /// <param name="serviceName">Service name to verify</param>
        /// <returns>Error code</returns>
        public static ErrorCodes WaitForServiceToStart(string serviceName)
        {
            return WaitForServiceStatus(serviceName, ServiceControllerStatus.Running);
        }

        /// <summary>
        /// Wait for the service to reach the Stopped state
        /// </summary>
        /// <param name="serviceName">Service name to verify</param>
        /// <returns>Error code</returns>
        public static ErrorCodes WaitForServiceToStop(string serviceName)
        {
            return WaitForServiceStatus(serviceName, ServiceControllerStatus.Stopped);
        }

        #endregion Public methods

        #region Private members

        /// <summary>
        /// Create the a controller instance
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <param name="serviceController">Service controller</param>
        /// <returns>Error code</returns>
        private static ErrorCodes CreateServiceControllerInstance(string serviceName, out ServiceController serviceController)
        {
            // The out parameter must be assigned before any return. It stays null on every failure
            // path.
            serviceController = null;

            try
            {
                serviceController = new ServiceController();
            }
            catch
            {
                return ErrorCodes.CannotCreateServiceController;
            }

            try
            {
                // The target machine comes from SystemInfo.GetLocalHostName. If that value is
                // rejected, the failure maps to InvalidMachineName.
                serviceController.MachineName = SystemInfo.GetLocalHostName();
            }
            catch
            {
                // The partly configured controller is closed and nulled, so callers get a
                // controller only when the result is Success.
                serviceController.Close();
                serviceController = null;
                return ErrorCodes.InvalidMachineName;
            }

            try
            {
                serviceController.ServiceName = serviceName;
            }
            catch
            {
                serviceController.Close();
                serviceController = null;
                return ErrorCodes.InvalidServiceName;
            }

            // From here the caller owns the controller and must Close it, as each caller does in
            // its finally block.
            return ErrorCodes.Success;
        }

        /// <summary>
        /// Wait for status
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <param name="status">Status</param>
        /// <returns>Error code</returns>
        private static ErrorCodes WaitForServiceStatus(string serviceName,
            ServiceControllerStatus status)
        {
            ServiceController serviceController;
            ErrorCodes result = CreateServiceControllerInstance(serviceName, out serviceController);

            if (ErrorCodes.Success != result)
                return result;

            try
            {
                // Blocks until the service reports the requested status, or until 60 seconds pass.
                serviceController.WaitForStatus(status, System.TimeSpan.FromSeconds(60));
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                return ErrorCodes.WaitTimeoutExpired;
            }
            catch
            {
                return ErrorCodes.ServiceWaitFailed;
            }
            finally
            {
                serviceController.Close();
            }

            return ErrorCodes.Success;
        }

        /// <summary>
        /// A list of more detailed error codes used by the ServiceHelper.
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Success is zero, so a caller can treat any non-zero value as failure.
            /// </summary>
            Success = 0,
            UnknownServiceCommand = 1,
            CannotCreateServiceController = 2,
            InvalidMachineName = 3,
            InvalidServiceName = 4,
            ServicePendingStart = 5,
            ServicePendingStop = 6,
            ServicePendingContinue = 7,
            ServicePendingPause = 8,
            StopCommandFailed = 9,
            StartCommandFailed = 10,
            WaitTimeoutExpired = 11,
            ServiceWaitFailed = 12
        }

        #endregion Private members
    }
}
