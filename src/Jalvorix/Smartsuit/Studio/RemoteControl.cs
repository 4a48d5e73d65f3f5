/*
 * Runs the Nancy web server for the REST API on localhost at the configured port while the studio
 * setting enables it. Start reads the settings once, and OnSettingChange afterwards starts, stops
 * or restarts the host; the API key and port are fixed into each host when it is created, which is
 * why changing either one restarts it.
 */
using UnityEngine;

using Nancy;
using Nancy.Hosting.Self;

using System;
using System.Runtime.Serialization.Json;
using Jalvorix.Smartsuit.Studio.API;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class RemoteControl: StudioBehavior
    {
        NancyHost nancyHost = null;

        void Start()
        {
            base.Start();

            if (this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_bool_web_command_server))
            {
                StartWebServer(this.GetSetting<int>(SolutionSettingsManager.Setting.studio_int_web_command_server_port));
            }
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            switch (setting)
            {
                case SolutionSettingsManager.Setting.studio_bool_web_command_server:
                    // The stored setting is read again rather than taken from the value argument.
                    if (this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_bool_web_command_server))
                    {
                        StartWebServer(this.GetSetting<int>(SolutionSettingsManager.Setting.studio_int_web_command_server_port));
                    }
                    else
                    {
                        StopServer();
                    }
                    break;
                case SolutionSettingsManager.Setting.studio_int_web_command_server_port:
                    // A port or key change matters only while the server is enabled; the old host
                    // is stopped before a new one starts with the new values.
                    if (this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_bool_web_command_server))
                    {
                        StopServer();
                        StartWebServer(this.GetSetting<int>(SolutionSettingsManager.Setting.studio_int_web_command_server_port));
                    }
                    break;
                case SolutionSettingsManager.Setting.studio_string_rest_service_api_key:
                    if (this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_bool_web_command_server))
                    {
                        StopServer();
                        StartWebServer(this.GetSetting<int>(SolutionSettingsManager.Setting.studio_int_web_command_server_port));
                    }
                    break;
                default:
                    break;
            }
        }

        private void StartWebServer(int port)
        {
            // The key is read straight from SolutionSettingsManager and handed to the bootstrapper
            // together with the streaming assets path.
            try
            {
                // provide your implementation of IApiKeyContainer to Nancy
                var apiKeyContainer = new ApiKeyContainer(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_string_rest_service_api_key));

                UnityEngine.Debug.Log("Creating nancy host");
                // CreateAutomatically asks Nancy to create the URL reservation itself when the
                // listener needs one; chunked encoding is turned off for responses.
                var nancyConf = new HostConfiguration()
                {
                    UrlReservations = new UrlReservations() { CreateAutomatically = true },
                    AllowChunkedEncoding = false
                };

                nancyHost = new NancyHost(
                    new StudioRestBootstrapper(apiKeyContainer, Application.streamingAssetsPath),
                    nancyConf,
                    new Uri("http://localhost:" + port)
                );

                UnityEngine.Debug.Log("Starting nancy host");
                nancyHost.Start();
                UnityEngine.Debug.Log("Web server running...");
            }
            catch (System.Exception e)
            {
                // Any failure, such as the port being in use, is logged and swallowed, so the
                // studio keeps running without the API.
                UnityEngine.Debug.LogError("Failed to start server : " + e.Message + "\n" + e.StackTrace);
            }
        }

        void OnDestroy()
        {
            base.OnDestroy();
            StopServer();
        }

        /// <summary>
        /// Does nothing when no host has been created.
        /// </summary>
        private void StopServer()
        {
            if (this.nancyHost != null)
            {
                UnityEngine.Debug.Log("Stopping nancy");             
                this.nancyHost.Stop();
            }
        }
    }
}
