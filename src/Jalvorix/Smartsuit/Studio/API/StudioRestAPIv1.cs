/*
 * Defines a Nancy module that exposes recording and calibration commands over HTTP and answers
 * each with a small JSON body of response_code and description. Every command route puts the API
 * key from IApiKeyContainer in its path, so a request with a wrong key matches no route and goes
 * to the not-found handling. Checks such as IsRecording and GetLiveCount run on the request
 * thread, while the work itself is queued through IExecutor, so a reply of OK means the command
 * was accepted, not that it has finished.
 */
using UnityEngine;

using Nancy;
using Nancy.TinyIoc;
using Nancy.Hosting.Self;
using System;
using System.Runtime.Serialization.Json;
using System.Net;
using System.IO;
using Nancy.Extensions;
using HttpStatusCode = Nancy.HttpStatusCode;

namespace Jalvorix.Smartsuit.Studio.API {
    /// <summary>
    /// JsonUtility serializes only the public fields of serializable types, so these field names
    /// are the JSON keys clients see.
    /// </summary>
    [Serializable]
    public class JSonResponseV1
    {
        public string description;
        public string response_code;

        public static JSonResponseV1 Create(string code,string message) {
            JSonResponseV1 response = new JSonResponseV1();
            response.response_code = code;
            response.description = message;
            return response;
        }

    }
    public class StudioRestAPIv1 : Nancy.NancyModule
    {
        public const string STATUS_OK = "OK";
        public const string STATUS_NO_LIVE_SUIT = "NO_LIVE_SMARTSUIT";
        public const string STATUS_RECORDING_ALREADY_STARTED = "ALREADY_RECORDING";
        public const string STATUS_RECORDING_NOT_STARTED = "NO_ACTIVE_RECORDING";
        public const string STATUS_UNEXPECTED = "UNEXPECTED_ERROR";
        public const string STATUS_MUST_BE_NUMBER = "INPUT_MUST_BE_NUMBER";
        public const string STATUS_INVALID_REQUEST = "INVALID_REQUEST";

        public StudioRestAPIv1(IRecorder recorder,IExecutor executor,IActorsManager actorsManager,IApiKeyContainer keyProvider) : base()
        {
            var apiKey = keyProvider.GetApiKey();

            Get["/v1/" + apiKey + "/client"] = p => {
                return View["templates/client.html"];
            };

            Get["/v1/" + apiKey] = p => {
                return Respond(HttpStatusCode.OK, STATUS_OK, "v1");
            };

            // endpoint to start recording
            Post["/v1/" + apiKey + "/recording/start"] = p =>
            {
                try
                {
                    JSonInputV1 input = new JSonInputV1();
                    
                    try
                    {
                        // A malformed body throws and is ignored, and a null result is replaced
                        // below, so any body, including none, falls back to default input values.
                        input = JsonUtility.FromJson<JSonInputV1>(Request.Body.AsString());
                    }
                    catch (Exception)
                    {
                    }

                    if (input == null)
                    {
                        input = new JSonInputV1();
                    }

                    // Start is refused with 406 both when already recording and when no live suit
                    // counts as recordable by GetLiveCount.
                    if (!recorder.IsRecording())
                    {
                        if (actorsManager.GetLiveCount() > 0)
                        {
                            // Capture starts later on the executor; the filename overload is used
                            // only when the body gave a non-empty filename.
                            executor.Execute(() =>
                            {
                                if (string.IsNullOrEmpty(input.filename))
                                {
                                    recorder.StartCapture();
                                }
                                else
                                {
                                    recorder.StartCapture(input.filename);
                                }

                            });

                            return Respond(HttpStatusCode.OK, STATUS_OK, "Recording started.");
                        }
                        else
                        {
                            return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, "Cannot start recording. No live smartsuits.");
                        }
                    }
                    else
                    {
                        return Respond(HttpStatusCode.NotAcceptable, STATUS_RECORDING_ALREADY_STARTED, "Cannot start recording. Recording already started.");
                    }


                } catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.Message + "\n" + e.StackTrace);
                    // Unexpected failures are logged with their stack trace and reported as 406
                    // with the exception message rather than as 500.
                    return Respond(HttpStatusCode.NotAcceptable, STATUS_UNEXPECTED, e.Message);
                }
            };

            Post["/v1/" + apiKey + "/recording/stop"] = p =>
            {
                if (recorder.IsRecording())
                {
                    executor.Execute(() =>
                    {
                        recorder.StopCapture();
                    });


                    return Respond(HttpStatusCode.OK, STATUS_OK, "Recording stopped.");
                }
                else
                {
                    return Respond(HttpStatusCode.NotAcceptable, STATUS_RECORDING_NOT_STARTED, "Cannot stop recording. Recording has not started.");
                }
            };

            Post["/v1/" + apiKey + "/calibrate"] = p =>
            {
                try
                {
                    JSonInputV1 input = new JSonInputV1();

                    try
                    {
                        input = JsonUtility.FromJson<JSonInputV1>(Request.Body.AsString());
                    }
                    catch (Exception)
                    {
                    }

                    if (input == null)
                    {
                        input = new JSonInputV1();
                    }

                    if (actorsManager.GetLiveCount() > 0)
                    {
                        // Without a smartsuit name every live suit is calibrated through
                        // ActorTPoser's A-pose countdown using the body's CountDownDelay; with a
                        // name only that suit is calibrated.
                        if (string.IsNullOrEmpty(input.smartsuit))
                        {
                            executor.Execute(() =>
                            {
                                ActorTPoser.I.StartAPose(input.CountDownDelay);
                            });

                            return Respond(HttpStatusCode.OK, STATUS_OK, "Smartsuits calibrated.");
                        }
                        else
                        {
                            // GetLiveByNameGeneric matches the name against each live actor's
                            // HubID and yields null when none match.
                            var actor = actorsManager.GetLiveByNameGeneric(input.smartsuit);
                            if (actor == null)
                            {
                                return Respond(HttpStatusCode.NotAcceptable,STATUS_NO_LIVE_SUIT, "cannot calibrate. the requested suit is not online");
                            }
                            else
                            {
                                executor.Execute(()=> {
                                    actor.Calibrate();
                                });
                            }

                            return Respond(HttpStatusCode.OK, STATUS_OK, "Smartsuit " + input.smartsuit + " calibrated.");
                        }

                       
                    }
                    else
                    {
                        return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, "Cannot calibrate. No live smartsuits connected.");
                    }
                } catch (Exception e)
                {
                    // Here the stack trace goes into the reply's description and nothing is
                    // logged.
                    return Respond(HttpStatusCode.NotAcceptable, STATUS_UNEXPECTED, e.Message + "\n" + e.StackTrace);
                }
               
            };

            Get["/v1/intentional/server/error"] = p =>
            {
                // Throws on purpose; Nancy turns the exception into a 500, which
                // RemoteControlStatusCodeHandler rewrites as a JSON body.
                throw new Exception("Intentional server error");
            };
        }

        public static Response Respond(HttpStatusCode httpCode,string statusCode,string statusMessage)
        {
            JSonResponseV1 json = JSonResponseV1.Create(statusCode, statusMessage);
            // Nancy converts the JSON string to a Response implicitly; the HTTP status is then set
            // separately from the response_code inside the body.
            Response response = JsonUtility.ToJson(json);

            response.StatusCode = httpCode;

            return response;
        }

        /// <summary>
        /// Returns only the JSON text and leaves the HTTP status to the caller, as the status code
        /// handler does when it writes the bytes itself; httpCode does not change the result.
        /// </summary>
        public static string RespondJSon(HttpStatusCode httpCode, string statusCode, string statusMessage)
        {
            JSonResponseV1 json = JSonResponseV1.Create(statusCode, statusMessage);
            return JsonUtility.ToJson(json);
        }

    }
}
