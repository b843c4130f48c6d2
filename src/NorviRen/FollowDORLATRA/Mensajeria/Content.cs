/*
 * Serializable message content with an image, a date, a nickname and text, and a SimpleText
 * subtype that declares a text field of its own.
 */
using System;
using UnityEngine;
namespace NorviRen.FollowDORLATRA.Mensajeria
{
    [System.Serializable]
    public class Content
    {
        public Sprite image;
        public string date;
        public string nickname;
        public string text;
    }
    [System.Serializable]
    public class SimpleText : Content
    {
        public string text;
    }
}
