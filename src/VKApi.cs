/*
 * Holds a wall post's message, photo and callbacks until result messages arrive, then reports
 * success or failure through the stored delegates. OnInitComplete marks it ready.
 */
using UnityEngine;
using System;

public class VkApi : MonoBehaviour
{
    private bool _inited;
    private string _msg;
    private string _photo;

    private Action _onComplete;
    private Action _onError;

    void Start()
    {
        // Survives scene loads and renames its object to vkapi, the object name that any
        // SendMessage caller must target.
        DontDestroyOnLoad(gameObject);
        name = "vkapi";
    }

    private void Init()
    {
    }

    public void OnInitComplete(string data)
    {
        _inited = true;
    }

    // FROM OUTSIDE

    public void PushWallPost(string msg, string photo,  Action onComplete,  Action onError = null)
    {
        _msg = msg;
        // A comma and a store page address built from Application.identifier are appended to the
        // photo value.
        _photo = photo + ",https://play.google.com/store/apps/details?id="+Application.identifier;
        _onComplete = onComplete;
        _onError = onError;

        if (!_inited)
        {
            Init();
        }
    }

    // FUNCTIONS OUTSIDE

    public void OnResult(string data)
    {
        Debug.Log("OnResult: " + data);
        // OnResult and OnRequestComplete both run the stored completion. The delegates are kept
        // after use, so each later result calls them again.
        if (_onComplete != null)
        {
            _onComplete();
        }
    }

    public void OnError(string data)
    {
        Debug.Log("OnError: " + data);
    }

    public void OnRequestComplete(string data)
    {
        Debug.Log("OnResult: " + data);
        if (_onComplete != null)
        {
            _onComplete();
        }
    }

    public void OnRequestError(string data)
    {
        Debug.Log("OnResult: " + data);
        if (_onError != null)
        {
            _onError();
        }
    }
}
