/*
 * Two plain data holders: a method name paired with a string-taking delegate, and one social
 * user's id, name parts, photo reference and loaded avatar sprite.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using UnityEngine.SocialPlatforms;

 public class CallbackMethods
{
    public string name_method;
    public Action<string> method;

   public CallbackMethods(string _name_method, Action<string> _method)
    {
        name_method = _name_method;
        method = _method;
    }
}

public class SocialUserData
{
    public string Uid;
    public string FirstName;
    public string LastName;
    public string Photo;
    public Sprite Avatar;
};
