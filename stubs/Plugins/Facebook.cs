// Stand-in for the social sign-in SDK (the host sets the account).
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public class FBAccount
    {
        public string name, email;
        public Texture2D picture;
    }

    public static class FB
    {
        public static FBAccount Account;

        public static void LogIn(Action<FBAccount> done) => done(Account);
    }
}
