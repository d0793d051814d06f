/*
 * Starts the Backtrace crash reporter once, and only with the user's analytics consent. The config
 * is stored even when consent is missing. An exception during initialisation is logged and leaves
 * the manager uninitialised, so a later Init can try again.
 */
using System;
using Backtrace.Unity;
using Backtrace.Unity.Model;
using UnityEngine;

namespace CALLENEX.Services
{
    public class CrashHandlerManager : BaseService, IMPTService
    {
        private BacktraceConfiguration _config;

        public CrashHandlerManager Init(BacktraceConfiguration config)
        {
            if (IsInitialized)
                return this;

            _config = config;
            
            if (!IsAnalyticsEnabledByUser)
                return this;
            
            try
            {
                BacktraceClient.Initialize(_config, null, "BacktraceClient");
                IsInitialized = true;
            }
            catch (Exception e)
            {
                Debug.LogError("[CALLENEX] Backtrace not initialized. Exception: " + e);
                IsInitialized = false;
            }
            
            return this;
        }
    }
}
