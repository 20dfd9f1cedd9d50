/*
 * Posts analytics to the web service whose base URL the Android app gives (AndroidInterface sets
 * BASE_URL from getBaseURL). getResponseFromURl is a coroutine the caller runs with StartCoroutine:
 * it posts the fields as a form to BASE_URL + path, waits for the reply, then calls back with the
 * reply parsed as JSON (null when there is no reply text) and the request's error (null on success).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WSHelper
{
    private static WSHelper _instance;

    public static WSHelper sharedInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new WSHelper();
            }
            return _instance;
        }
    }

    public string BASE_URL { get; set; }

    public IEnumerator getResponseFromURl(string path, Dictionary<string, object> fields, Action<JSONNode, string> callback)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, object> field in fields)
        {
            form.AddField(field.Key, field.Value == null ? string.Empty : field.Value.ToString());
        }
        WWW www = new WWW(BASE_URL + path, form);
        yield return www;

        JSONNode response = null;
        try
        {
            if (!string.IsNullOrEmpty(www.text))
                response = JSONNode.Parse(www.text);
        }
        catch (Exception ex)
        {
            Debug.Log("WSHelper: cannot read the reply of " + path + ": " + ex.Message);
        }
        if (callback != null)
            callback(response, www.error);
    }
}
