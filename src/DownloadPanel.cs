/*
 * Fetches a binary file in two steps when the panel starts. A form post with version and filename
 * fields returns JSON whose response field names a second address. StartFirmwareDownload then
 * fetches that address, updates the slider with progress and writes the bytes to diff.bin under
 * persistentDataPath. An error at either step is shown in the text and ends the chain.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class DownloadPanel : MonoBehaviour
{
    public Image downloadedImage;
    public Text downloadingText;
    public Slider downloadingSlider;

    private static string requestURL = "https://firmware.example/test/dnx1.php";

    private void Start()
    {
        WWWForm form = new WWWForm();
        form.AddField("version", 4);
        form.AddField("filename", "differential.bin");

        WWW w = new WWW(requestURL, form);
        StartCoroutine(WaitForRequest(w));
    }

    IEnumerator WaitForRequest(WWW www)
    {
        // Suspends until the form request finishes, with or without an error.
        yield return www;

        if (www.error != null)
        {
            Debug.Log("WWW Error: " + www.error);
            downloadingText.text = "Download failed: " + www.error;
			Debug.Log("Bytes: " + www.bytes);
        }
        else
        {
            Response jsonResponse = JsonUtility.FromJson<Response>(www.text);
            StartCoroutine(StartFirmwareDownload(jsonResponse.response));
        }
    }

    IEnumerator StartFirmwareDownload(string responseURL)
    {
        WWW www = new WWW(responseURL);

        // Updates the slider once per frame until the request reports done.
        while (!www.isDone)
        {
            downloadingSlider.value = www.progress;
            yield return null;
        }

        // The request is already done here, so this yield returns in the next frame.
        yield return www;

        if (www.isDone == true)
        {
            downloadingSlider.value = www.progress;
        }

        if (www.error != null)
        {
            downloadingText.text = "Download failed: " + www.error;
            yield break;
        }

        string fullPath = Application.persistentDataPath + "/diff.bin";
        // Replaces any earlier diff.bin at the same path.
        File.WriteAllBytes(fullPath, www.bytes);

        downloadingText.text = "Download Complete. Total Size = " + www.bytesDownloaded + ". Saved at " + fullPath;
    }

    /// <summary>
    /// Only the response field is read from this reply.
    /// </summary>
    private class Response
    {
        public string response;
        public int current_version;
        public int hash_code;
        public string down_file;
    }
}
