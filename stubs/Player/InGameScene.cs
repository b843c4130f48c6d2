// Stand-in for the Unity scene "InGame", laid out in code as the designer would.
using System.Linq;
using GoShared;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void InGame()
    {
        var map = Go("Map");
        var goMap = map.AddComponent<GOMap>();
        goMap.locationManager = map.AddComponent<LocationManager>();
        map.AddComponent<MapManager>();
        var hud = Go("HUD");
        Fill(hud.AddComponent<LocalPlayerUI>());
        var edit = hud.AddComponent<EditAccountController>();

        var local = Go("LocalPlayer");
        var player = local.AddComponent<LocalPlayer>();
        var avatar = local.AddComponent<GoMapsMoveAvatar>();
        avatar.goMap = goMap;
        local.AddComponent<Rigidbody>();
        local.AddComponent<SphereCollider>().radius = 5;
        var video = Go("VideoPanel", hud.transform, false);
        Add<Image>("Image", video.transform);
        Btn("btnClose", video.transform, () => video.SetActive(false));
        Set(player, "videoPanel", video);

        var profile = Go("ProfilePanel", hud.transform, false);
        var chibis = Go("Chibis", profile.transform).transform;
        Figure("chibiFemale", chibis);
        Figure("chibiMale", chibis);
        Figure("chibiDefault", chibis);
        var other = Go("NetworkPlayer");
        Host.Prefab(other);
        other.AddComponent<OnlineAvatar>();
        other.AddComponent<SphereCollider>().radius = 5;
        var human = Go("Player", other.transform).AddComponent<HumanPlayer>();
        Figure("chibiFemale", human.transform);
        Figure("chibiDefault", human.transform);
        Figure("chibiMale", human.transform);

        var players = Go("Players");
        var pm = players.AddComponent<PlayersManager>();
        players.AddComponent<NetworkPlayersManager>();
        Set(pm, "networkPlayerPrefab", other);
        Set(pm, "_localPlayer", player);
        Set(pm, "chibiDefault", Figure("chibiDefault", local.transform));
        Set(pm, "chibiFemalePrefab", Figure("chibiFemale", local.transform));
        Set(pm, "chibiMalePrefab", Figure("chibiMale", local.transform));
        pm._chibiMaleMaterials = new[] { "cz_m_01", "cz_m_02" }.Select(Mat).ToArray();
        pm._chibiFemaleMaterials = new[] { "cz_f_01", "cz_f_02" }.Select(Mat).ToArray();
        Set(pm, "_profileController", Fill(profile.AddComponent<ProfileController>()));
        Set(pm, "_avatar", avatar);
        Set(pm, "_chibisProfile", chibis);

        var popup = Go("AvatarPopup", hud.transform).AddComponent<AvatarPopup>();
        var content = Go("Content", popup.transform).transform;
        Set(popup, "typeImage", Add<Image>("typeImage", content));
        Set(popup, "typeName", Label("typeName", content));
        Set(popup, "exitBtn", Btn("exitBtn", content, null, "Salir"));
        Set(popup, "OnlineProfile", Fill(Go("OnlineProfile", content).AddComponent<OnlineProfileController>()));

        var editPanel = Go("EditAccount", hud.transform, false);
        Btn("btnPrevSkin", editPanel.transform, edit.PreviousSkin, "<");
        Btn("btnNextSkin", editPanel.transform, edit.NextSkin, ">");
        Btn("btnSave", editPanel.transform, edit.SaveSkin, "Guardar");
        Btn("btnClose", editPanel.transform, () => editPanel.SetActive(false));
        Btn("btnProfile", hud.transform, () => profile.SetActive(!profile.activeSelf), "Perfil");
        Btn("btnEditAccount", hud.transform, () => editPanel.SetActive(true), "Editar cuenta");
        Btn("btnQuit", hud.transform, () => GameManager.Instance.QuitFollowDORLATRA(), "Salir");
        Rankings(hud.transform);
        Cards(map.transform, hud.transform, local);
        Messages(hud.transform);
    }

    // An avatar figure: child 1 holds the skinned mesh, as PlayersManager expects.
    static GameObject Figure(string name, Transform parent)
    {
        var figure = Go(name, parent, false);
        figure.AddComponent<AnimatedCharacter>().animator = figure.AddComponent<Animator>();
        Go("Armature", figure.transform);
        Go("Body", figure.transform).AddComponent<SkinnedMeshRenderer>();
        return figure;
    }
}
