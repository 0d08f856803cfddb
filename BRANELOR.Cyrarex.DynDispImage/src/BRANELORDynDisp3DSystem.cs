/*
 * Coordinates native display device resets and program start and exit with the interop layer, and
 * lets subscribers act before and after a reset. ResetDevice takes an in-process mutex without
 * waiting, raises StartDeviceReset, calls the interop reset, then raises EndDeviceReset.
 * OnProgramExit raises only StartDeviceReset before native shutdown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;


namespace BRANELOR.Cyrarex.DynDispImage
   {
   /// <summary>
   /// Provides global functionalities of DynDispImage
   /// </summary>
   public static class BRANELORDynDisp3DSystem
      {
      #region Data
      /// <summary>
      /// Unnamed and created unowned, so it only serializes resets within this process.
      /// </summary>
      private static Mutex m_resetMutex;

      private static EventHandler m_startDeviceReset;

      private static EventHandler m_endDeviceReset;

      #endregion

      #region Constractors and Destructor
      //---------------------------------------------------------------
      static BRANELORDynDisp3DSystem()
         {
         m_resetMutex = new Mutex( false );
         }
      #endregion

      #region Events

      /// <summary>
      /// Event is fired when 3DViepower performs device reset
      /// </summary>
      public static event EventHandler StartDeviceReset
         {
         add { m_startDeviceReset += value; }
         remove { m_startDeviceReset -= value; }
         }

      /// <summary>
      /// Event is fired when 3DViepower finishes device reset
      /// </summary>
      public static event EventHandler EndDeviceReset
         {
         add { m_endDeviceReset += value; }
         remove { m_endDeviceReset -= value; }
         }
      #endregion

      #region Device reset

      /// <summary>
      /// Performs device reset if possible
      /// </summary>
      public static void ResetDevice()
         {
         try
            {
            // Zero timeout: a reset asked for from another thread while one runs returns at once,
            // while the owning thread can re-enter because a Mutex is recursive.
            if (m_resetMutex.WaitOne( 0 ))
               {
               try
                  {
                  // fire event for 3DVD
                  OnDeviceReset( m_startDeviceReset );

                  // reset device
                  DynDispInterop.SafeResetDevice();

                  // re-create resources
                  OnDeviceReset( m_endDeviceReset );
                  }
               finally
                  {
                  // Released in finally so a throwing handler still frees the mutex; the outer
                  // catch then discards the exception.
                  m_resetMutex.ReleaseMutex();
                  }
               }
            }
         catch { }
         }
      #endregion

      #region OnProgramStart and OnProgramExit
      public static void OnProgramStart()
         {
         // Before the main window's native window exists, Handle is zero.
         WindowInteropHelper helper = new WindowInteropHelper( Application.Current.MainWindow );
         DynDispInterop.SafeOnProgramStart( helper.Handle );
         }

      public static void OnProgramExit()
         {
         // Subscribers can release device resources here; no end event follows.
         OnDeviceReset( m_startDeviceReset );

         DynDispInterop.SafeOnProgramExit();
         }
      #endregion
      #region Helper

      private static void OnDeviceReset(EventHandler handlers)
         {
         if (handlers != null)
            {
            // The delegate was captured when passed in, so handlers added during the call are not
            // invoked; the sender is always null.
            handlers(null, EventArgs.Empty);
            }
         }
      #endregion
      }
   }
