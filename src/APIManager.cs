/*
 * Schedules three kinds of network requests: general API requests, asset bundle downloads and
 * texture downloads, each with its own waiting queue and in-flight set. A caller hands a request
 * to StartConnection, and the manager starts it with its own progress, success and error handlers.
 * When a handler fires, the request leaves the in-flight set and usually the next one is started.
 * A general request starts at most one per call and can be forced to run alone, while up to five
 * downloads of each kind run at once. Failed general requests wait in an error list until
 * RetryConnection puts them first in line, but failed downloads go straight back to the end of
 * their queue. One error handler, set with SetErrorEvent, is shared by all three kinds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// このクラスはシングルトンです。インスタンスが必要の場合は
/// Singleton <APIManager>.Instanceを使ってください。
/// </summary>
public class APIManager : Singleton<APIManager>
{
    /// <summary>
    /// General requests waiting to start, in order; an in-order request at the head holds back
    /// every request behind it.
    /// </summary>
    Queue<APIRequestBase> ApiRequestQueue = new Queue<APIRequestBase>();
    Queue<AssetBundleAPI> AssetBundleRequestQueue = new Queue<AssetBundleAPI>();
    Queue<TextureAPI> TextureRequestQueue = new Queue<TextureAPI>();
    /// <summary>
    /// Failed general requests and those answered with a system error other than status 99999; they
    /// stay here, counted by GetApiNum, until RetryConnection moves them back.
    /// </summary>
    List<APIRequestBase> apiRequestError = new List<APIRequestBase>();
    /// <summary>
    /// Requests already passed to Connection and not yet answered; the download sets are what the
    /// concurrency limits are checked against.
    /// </summary>
    HashSet<APIRequestBase> NowApiRequest = new HashSet<APIRequestBase>();
    HashSet<AssetBundleAPI> NowAssetBundleRequest = new HashSet<AssetBundleAPI>();
    HashSet<TextureAPI> NowTextureRequest = new HashSet<TextureAPI>();
    /// <summary>
    /// With 7 bundles queued and none running, 5 start and 2 wait until a finished download frees a
    /// slot; the texture limit below works the same way.
    /// </summary>
    const int AssetBundleRequestMaxNum = 5;
    const int TextureRequestMaxNum = 5;
    /// <summary>
    /// Shared by both download kinds: set to 0 when a download is queued and increased by each
    /// download retry call.
    /// </summary>
    int retryCount = 0;
        
    /// <summary>
    /// エラーのイベント設定
    /// </summary>
    event Action<string, APIRequestBase> OnErrorEvent;

    /// <summary>
    /// When true, every general request is treated as in-order, so none starts while another is in
    /// flight; Reset turns it off.
    /// </summary>
    public bool ForceSerialize {
        get;
        set;
    }

    /// <summary>
    /// API 通信の開始
    /// </summary>
    /// <param name="apiComp">APIの型</param>
    public void StartConnection(APIRequestBase apiComp)
    {
        // Starts at most one request; if an in-order request is blocked, it stays queued until a
        // success response starts the next.
        ApiRequestQueue.Enqueue(apiComp);
        startConnection();
    }
    /// <summary>
    /// Downloads start at once if a slot is free; otherwise they wait for a finished download.
    /// </summary>
    public void StartConnection(AssetBundleAPI apiComp) {
        AssetBundleRequestQueue.Enqueue(apiComp);
        retryCount = 0;
        startAssetBundleConnection();
    }
    public void StartConnection(TextureAPI apiComp) {
        TextureRequestQueue.Enqueue(apiComp);
        retryCount = 0;
        startTextureConnection();
    }

    /// <summary>
    /// Counts general requests not yet done, waiting, in flight or failed: 2 queued, 1 in flight
    /// and 1 failed give 4.
    /// </summary>
    public int GetApiNum()
    {
        return ApiRequestQueue.Count + NowApiRequest.Count + apiRequestError.Count;
    }
    /// <summary>
    /// APIの再接続(リトライ)、エラーキューからねじ込まれます
    /// </summary>
    public void RetryConnection()
    {
        // Failed requests go ahead of waiting ones so they are resent first: errors [A, B] and
        // queue [C] become [A, B, C].
        Queue<APIRequestBase> newApiRequestQueue = new Queue<APIRequestBase>();
        
        foreach (APIRequestBase req in apiRequestError) {
            newApiRequestQueue.Enqueue(req);
        }

        apiRequestError.Clear();
        
        foreach (APIRequestBase req in ApiRequestQueue) {
            newApiRequestQueue.Enqueue(req);
        }
        
        ApiRequestQueue = newApiRequestQueue;
        
        startConnection();

    }

    /// <summary>
    /// Starts queued downloads, including ones an error put back, up to the limit.
    /// </summary>
    public void RetryAssetBundleConnection() {
        retryCount++;
        startAssetBundleConnection();
    }
    public void RetryTextureConnection(){
        retryCount++;
        startTextureConnection();
    }
    /// <summary>
    /// エラーイベントの設定
    /// </summary>
    /// <param name="errEvent">エラー時のイベント</param>
    public void SetErrorEvent(Action<string, APIRequestBase> errEvent)
    {
        // Replaces any earlier handler instead of adding one, so only the last caller is notified.
        this.OnErrorEvent = errEvent;
    }

    /// <summary>
    /// Destroys the objects of waiting downloads and empties the general queue and in-flight set
    /// and both download queues; in-flight downloads and the error list stay as they are.
    /// </summary>
    public void FinishAllApi()
    {
        if (AssetBundleRequestQueue != null) {
            foreach (AssetBundleAPI req in AssetBundleRequestQueue) {
                UnityEngine.Object.Destroy(req.gameObject);
            }
        }
        if (TextureRequestQueue != null) {
            foreach (TextureAPI req in TextureRequestQueue) {
                UnityEngine.Object.Destroy(req.gameObject);
            }
        }

        ApiRequestQueue.Clear();
        NowApiRequest.Clear();
        AssetBundleRequestQueue.Clear();
        TextureRequestQueue.Clear();
    }


    /// <summary>
    /// API 通信の開始
    /// </summary>
    private void startConnection()
    {
        if (ApiRequestQueue.Count == 0) {
            return;
        }

        // Another request starts only when a success response calls back here or a new request is
        // queued.
        APIRequestBase nextApiRequest = popValidNextRequest();
        if (nextApiRequest == null) {
            return;
        }

        // Marked in flight before sending, so popValidNextRequest holds back in-order requests
        // meanwhile.
        NowApiRequest.Add(nextApiRequest);

		string param = string.Empty;
		WWWForm form = null;
		byte[] rawBody = null;
		Hashtable headers = null;

        // GET sends the data as a parameter string; POST sends msgpack bytes as a raw body with a
        // msgpack content type if there are any, otherwise a form.
        if (nextApiRequest.DataReq != null) {
            switch (nextApiRequest.CType) {
            case APIRequestBase.ConnType.GET:
                param = nextApiRequest.DataReq.ToParam();
                break;
            case APIRequestBase.ConnType.POST:
                if (nextApiRequest.DataReq.msgpack_data != null) {
                    rawBody = nextApiRequest.DataReq.msgpack_data;
                    headers = new Hashtable();
                    headers["Content-Type"] = "application/x-msgpack";
                } else {
                    form = nextApiRequest.DataReq.ToForm();
                }
                break;
            }
        }

		// The error lambda closes over nextApiRequest because the error callback receives only the
		// message.
		nextApiRequest.Connection(
			(float progress) => {
                this.onReceiveProgress(progress);
            },
			(byte[] res, APIRequestBase request) => {
                this.onReceiveData(res, request);
            },
			(string error) => {     
                this.onError(error, nextApiRequest);
            },
			param,
			headers,
			form,
			rawBody
        );
    }

    /// <summary>
    /// Returns the request to send, or null if none may start now; an in-order head is taken only
    /// when nothing is in flight, otherwise it stays at the head and the whole queue waits.
    /// </summary>
    APIRequestBase popValidNextRequest() {
        while (ApiRequestQueue.Count > 0) {
            APIRequestBase n = ApiRequestQueue.Peek();

            if (n.InOrder || this.ForceSerialize) {
                if (NowApiRequest.Count != 0) {
                    return null;
                }
            }

            ApiRequestQueue.Dequeue();

            MsgPackDataAPI mp = n as MsgPackDataAPI;
            // The request is already dequeued, so a skipped one is dropped for good and the loop
            // checks the next.
            if ((mp != null) && (!mp.VersionIndependent) && PageSwitchManager.IsAppVersionUp()) {
                // 古いデータの送信リプレイはスキップ
                continue;
            }

            return n;
        }
        return null;
    }

    void startAssetBundleConnection() {
        if ((AssetBundleRequestQueue.Count == 0) || (NowAssetBundleRequest.Count >= AssetBundleRequestMaxNum)) {
            return;
        }

        // Fills every free slot; each started download is parented under this manager's game
        // object.
        while ((AssetBundleRequestQueue.Count > 0) && (NowAssetBundleRequest.Count < AssetBundleRequestMaxNum)) {
            AssetBundleAPI request = AssetBundleRequestQueue.Dequeue();
            NowAssetBundleRequest.Add(request);
            request.gameObject.transform.parent = gameObject.transform;
            request.Connection(
                (float progress) => {
                    this.onAssetBundleReceiveProgress(progress);
                },
                (UnityEngine.AssetBundle asset, byte[] binaryData) => {  
                    this.onAssetBundleReceiveData(request, asset, binaryData);
                },
                (string error) => {     
                    this.onAssetBundleError(request, error);
                }
            );
        }
    }

    public void startTextureConnection() {
        if ((TextureRequestQueue.Count == 0) || (NowTextureRequest.Count >= TextureRequestMaxNum)) {
            return;
        }

        // Same scheme as asset bundles, with its own queue, set and limit.
        while ((TextureRequestQueue.Count > 0) && (NowTextureRequest.Count < TextureRequestMaxNum)) {
            TextureAPI request = TextureRequestQueue.Dequeue();
            NowTextureRequest.Add(request);
            request.gameObject.transform.parent = gameObject.transform;
            request.Connection(
                (float progress) => {
                    this.onTextureReceiveProgress(progress);
                },
                (UnityEngine.Texture2D texture, byte[] binaryData) => {
                    this.onTextureReceiveData(request, texture, binaryData);
                },
                (string error) => {     
                    this.onTextureError(request, error);
                }
            );
        }
    }

    /// <summary>
    /// API 通信中に進捗状況が送られました。
    /// </summary>
    private void onReceiveProgress(float progress)
    {
    }

    /// <summary>
    /// API 通信でエラーが発生しました
    /// </summary>
    /// <param name="error">エラー文</param>
    private void onError(string error, APIRequestBase request)
    {
        // Nothing new is started here, so the general queue stays still until RetryConnection or
        // another StartConnection.
        NowApiRequest.Remove(request);
        this.apiRequestError.Add(request);

        if (this.OnErrorEvent != null)
        {
            this.OnErrorEvent(error, request);
        }
    }


    /// <summary>
    /// API 通信でのデータ受け取りが成功しました
    /// </summary>
    /// <param name="res">受け取ったデータ</param>
    private void onReceiveData(byte[] res, APIRequestBase request)
    {
        // The finish callback gets the bytes before the system error check, even when the response
        // then counts as an error.
        if (request != null) 
        {
            NowApiRequest.Remove(request);
            Action<byte[]> cb = request.OnFinish;
            if (cb != null) {
                cb(res);
            }
            
            // これ以降は、API 通信でシステムエラーが起きていなかったかの確認
            
            MsgPackDataAPI gRes = request as MsgPackDataAPI;
            
            if ((gRes!=null) && gRes.sysError)
            {
                Debug.Log("MsgPackDataAPI System Error: Status(" + gRes.sysErrorStatus + "), Message(" + gRes.sysErrorMessage + ")");//Debug

            
                //システムエラー(ステータスコードが99999)の場合は、次のリクエストを始める
                if (gRes.sysErrorStatus == 99999)
                {   
                    //ErrorやException来ている場合でもリトライ対象って事なので、次のリクエストが始まる。
                    //Requestのリトライを待ってるのは、見方によって使いやすい。
                    this.startConnection();
                    // With status 99999 the request goes to no list, so it is neither retried nor
                    // counted by GetApiNum.
                    return; 
                }
                
                //ステータスコードが99999以外の場合（システムエラー）は、エラーイベントを呼ぶ
                JSONObject response = new JSONObject();
                // Other statuses are wrapped as JSON with code and data, e.g. status 500 with
                // message m, stored in the error list and reported; no next request starts.
                response["code"] = (double)gRes.sysErrorStatus;
                response["data"] = gRes.sysErrorMessage;
                string error = response.ToString();
                    
                this.apiRequestError.Add(request);

                if (this.OnErrorEvent != null)
                {
                    this.OnErrorEvent(error, request);
                }
            }
            else
            {
                //ここまで来てるって事は、システムエラーじゃないので、次のリクエストを始める
                this.startConnection();
            }
        }

    }


    /// <summary>
    /// API 通信中に進捗状況が送られました。
    /// </summary>
    private void onAssetBundleReceiveProgress(float progress) {
    }

    /// <summary>
    /// API 通信でエラーが発生しました
    /// </summary>
    /// <param name="error">エラー文</param>
    private void onAssetBundleError(AssetBundleAPI req, string error) {
        // The request goes back to the end of the queue but nothing starts; it runs again on the
        // next finished download or retry call. The error handler receives null as the request.
        NowAssetBundleRequest.Remove(req);
        AssetBundleRequestQueue.Enqueue(req);

        if (this.OnErrorEvent != null) {
            this.OnErrorEvent(error, null);
        }
    }

    private void onAssetBundleReceiveData(AssetBundleAPI req, UnityEngine.AssetBundle asset, byte[] binaryData) {
        // The slot is freed before the callback runs, so the start below can use it.
        Action<UnityEngine.AssetBundle, byte[]> cb = new Action<UnityEngine.AssetBundle, byte[]>(req.OnFinish);
        UnityEngine.Object.Destroy(req.gameObject);
        NowAssetBundleRequest.Remove(req);

        if (cb != null) {
            cb(asset, binaryData);
        }

        startAssetBundleConnection();
    }

    private void onTextureReceiveProgress(float progress) {
    }

    private void onTextureError(TextureAPI req, string error) {
        NowTextureRequest.Remove(req);
        TextureRequestQueue.Enqueue(req);

        if (this.OnErrorEvent != null) {
            this.OnErrorEvent(error, null);
        }
    }

    private void onTextureReceiveData(TextureAPI req, UnityEngine.Texture2D texture, byte[] binaryData) {
        // Same order as for bundles: take the callback, free the slot, call it, then start the
        // next.
        Action<UnityEngine.Texture2D, byte[]> cb = new Action<UnityEngine.Texture2D, byte[]>(req.OnFinish);
        UnityEngine.Object.Destroy(req.gameObject);
        NowTextureRequest.Remove(req);

        if (cb != null) {
            cb(texture, binaryData);
        }

        startTextureConnection();
    }

    /// <summary>
    /// Empties every queue, set and the error list without destroying download objects; the error
    /// handler stays set.
    /// </summary>
    public void Reset()
    {
        ApiRequestQueue.Clear();
        AssetBundleRequestQueue.Clear();
        TextureRequestQueue.Clear();
        NowApiRequest.Clear();
        NowAssetBundleRequest.Clear();
        NowTextureRequest.Clear();
        apiRequestError.Clear();
        ForceSerialize = false;
    }
}
