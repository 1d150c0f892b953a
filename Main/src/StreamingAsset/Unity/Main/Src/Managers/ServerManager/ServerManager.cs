/*
 * Sends HTTP requests as coroutines on the instance that init stored in _instance, and reports
 * through callbacks. requestApiHttp posts a form to SERVER_MAIN_ROOT plus a component path. When
 * AccountManager has no user id, it first registers the device with CheckUser.php, then adds the
 * id and app version to the form. requestFileHttp downloads any URL with caching disabled and can
 * report progress. Each request calls onInit before sending, then either onError with a code and
 * message or onResult.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using StreamingAsset.Unity.Main.Src.Managers.FinanceManager;
using UnityEngine;
using UnityEngine.Networking;
using Main.Managers.PlatformManager;
using Main.Managers.ProjectsManager;
using Newtonsoft.Json;
using Application = UnityEngine.Application;

namespace StreamingAsset.Unity.Main.Src.Managers.ServerManager
{
    public class ServerManager:MonoBehaviour {

        public static ServerManager _instance;
        
        public ServerManager() {
        }
        
        public void init() {
            _instance = this;
        }

        
        public void requestApiHttp(string componentPath, WWWForm requestData, System.Action<UnityWebRequest> onInit, System.Action<string,string> onError, System.Action<string> onResult) {

            // Coroutines run on this component, so they stop if its GameObject is deactivated or
            // destroyed.
            StartCoroutine(HandleApiRequest(componentPath,  requestData,  onInit,  onError,onResult));
        }
        
        public void requestFileHttp(string fileUrl, System.Action<UnityWebRequest> onInit, System.Action<string,string> onError, System.Action<DownloadHandler> onResult,System.Action<float> onProgress = null) {
            StartCoroutine(HandleFileRequest(fileUrl, onInit, onError, onResult,onProgress));
        }
        
        IEnumerator HandleApiRequest(string componentPath, WWWForm requestData,  System.Action<UnityWebRequest> onInit, System.Action<string,string> onError, System.Action<string> onResult) {
            
            
            bool userReady = false;
            
            // A null or empty id triggers registration; the stored id lets later calls skip it.
            if(AccountManager.getUserId()==null || AccountManager.getUserId().Length==0) {
                WWWForm userIdRequest = new WWWForm();
                userIdRequest.AddField("device",SystemInfo.deviceUniqueIdentifier);
                userIdRequest.AddField("platform",PlatformUtils.getPlatformName());

                addMetaData(userIdRequest);
                UnityWebRequest wwwUserId = UnityWebRequest.Post(ServerConfig.SERVER_MAIN_ROOT+"/Main/Managers/UserManager/CheckUser.php", userIdRequest);
                // Turns off the Expect: 100-continue handshake, so the form is sent without
                // waiting for the server's go-ahead.
                wwwUserId.useHttpContinue = false;
                yield return wwwUserId.SendWebRequest();
                // On any registration failure userReady stays false, so only onError fires; onInit
                // and onResult are never called.
                if(wwwUserId.isNetworkError || wwwUserId.isHttpError) {
                    onError.Invoke("SMR-12",wwwUserId.error);
                }
                else {
                    try {
                        string json = wwwUserId.downloadHandler.text;
                        JObject userJson = JObject.Parse(json);
                        if (userJson["status"].Value<string>().Equals("success")) {
                            userReady = true;
                            AccountManager.setUserId(userJson["userId"].Value<string>());
                        }
                        else {
                            // A non-success reply passes the server's own error code and message
                            // to onError.
                            JObject errorJson = userJson["error"].Value<JObject>();
                            onError.Invoke(errorJson["code"].Value<string>(),errorJson["msg"].Value<string>());
                        }
                    }
                    catch (System.Exception exception) {
                        // A reply that is not JSON or lacks its fields fails the registration too.
                        userReady = false;
                        onError.Invoke("SMR-12",exception.Message);
                    }
                }
            }
            else {
                userReady = true;
            }
            
            if (userReady) {
                // The caller's form is modified in place with the userId and version fields.
                requestData.AddField("userId",AccountManager.getUserId());
                addMetaData(requestData);
                // componentPath is appended as given, with no separator added.
                UnityWebRequest www = UnityWebRequest.Post(ServerConfig.SERVER_MAIN_ROOT + componentPath, requestData);
                www.useHttpContinue = false;
                // onInit gets the request before it is sent, so headers or timeouts can still be
                // set.
                if(onInit!=null) {
                    onInit.Invoke(www);
                }
                yield return www.SendWebRequest();
                // Network failures and HTTP error statuses both go to onError with code SMR-31,
                // and the reply body is not passed on.
                if(www.isNetworkError||www.isHttpError) {
                    onError.Invoke("SMR-31",www.error);
                }
                else {
                    // The reply text is passed on unparsed.
                    onResult.Invoke(www.downloadHandler.text);
                }
            }
        }
        
        IEnumerator HandleFileRequest(string fileUrl, System.Action<UnityWebRequest> onInit, System.Action<string,string> onError, System.Action<DownloadHandler>onResult,System.Action<float> onProgress) {

            UnityWebRequest www = UnityWebRequest.Get(fileUrl );
            www.useHttpContinue = false;
            // Asks caches along the way to revalidate instead of serving a stored copy.
            www.SetRequestHeader("Cache-Control", "no-cache");

            if(onInit!=null) {
                onInit.Invoke(www);
            }

            if(onProgress!=null) {
                // Progress is polled every 0.1 s until the request is done; the loop ends at
                // isDone, so the last reported value may be below 1.
                StartCoroutine(OnProgress(www, onProgress));
            }
            yield return www.SendWebRequest();
            if(www.isNetworkError||www.isHttpError) {
                onError.Invoke("SMR-52",www.error);
            }
            else {
                onResult.Invoke(www.downloadHandler);
            }
        }
        
        IEnumerator OnProgress(UnityWebRequest www, System.Action<float> onProgress) {
            while(!www.isDone) {
                onProgress.Invoke(www.downloadProgress);
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        public static void addMetaData(WWWForm requestData) {
            requestData.AddField("version", Application.version);
        }
        
        
    }
}
