/*
 * Downloads every texture in the unload list through APIManager's texture queue and writes each
 * one to persistent storage, counting requests and completions. Start queues the downloads, and
 * OpenDialog shows a progress dialog. Each completion updates that dialog, which closes and calls
 * the finish action once every download is done.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;

public class BackgroundDownloadManager {
    bool started = false;
    int numRequests;
    int numCompletes;
    int numErrors;
    NetUIProgressController progress;
    Action onFinish;

    public int getNumRequests() {
        return numRequests;
    }

    public int getNumCompletes() {
        return numCompletes;
    }

    public void Start() {
        // Replaces APIManager's shared error handler; here errors are only counted.
        Singleton<APIManager>.Instance.SetErrorEvent((string _, APIRequestBase __)=>{
                numErrors++;
            });

        foreach (string p in Config.UNLOAD_TEXTURE_LIST) {
            if (0 <= Array.IndexOf(Config.BG_DOWNLOAD_TEXTURE_EXCEPT_LIST, p)) {
                continue;
            }
            if (String.IsNullOrEmpty(p)) {
                continue;
            }

            // An entry must split into four parts, e.g. a/b/chara/icon gives category chara and
            // file icon; others are logged and skipped.
            string[] path = p.Split('/');
            if (path.Length != 4) {
                Debug.LogWarning("unexpected path: " + p);
                continue;
            }
            string category = path[2];
            string filename = path[3];

            string url = TextureModel.GetServerPath(category, filename);

            // On success the bytes are saved under the local path for the same category and file.
            TextureAPI api = TextureAPI.CreateConnection(url, null, (TextureDataRes res, String unused)=>{
                    string localPath = TextureModel.GetLocalPath(category, filename);
                    FileManager.WriteBinary(FileManager.GetPersistentDataPath(localPath), res.binaryData);
                    numCompletes++;
                    updateProgress();

                });
            Singleton<APIManager>.Instance.StartConnection(api);
            numRequests++;
        }

        started = true;
    }

    public bool Completed {
        // True right after Start if no entry qualified, since both counts are then zero.
        get { return started && (numRequests == numCompletes); }
    }

    public void OpenDialog(Action onFinish) {
        this.onFinish = onFinish;

        NetUIController nuc = GameObject.FindObjectOfType<NetUIController>();
        progress = nuc.SetNetUIActive(NetUIController.NetUIType.Download_Type, true).GetComponent<NetUIProgressController>();
        updateProgress();
    }

    private void CloseDialog() {
        NetUIController nuc = GameObject.FindObjectOfType<NetUIController>();
        nuc.SetNetUIActive(NetUIController.NetUIType.None, true);
    }

    void updateProgress() {
        if (progress != null) {
            progress.SetProgress(numCompletes, numRequests, NetUIProgressController.Effect.Math_Lerp);
        }

        // Also reached from OpenDialog, so opening it after everything finished closes it at once
        // and calls the finish action.
        if (Completed) {
            CloseDialog();
        
            if (this.onFinish != null) {
                this.onFinish();
            }
        }

    }
}
