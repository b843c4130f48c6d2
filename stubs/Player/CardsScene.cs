// Stand-in for the Unity scene "InGame": the cards part.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Cards(Transform map, Transform hud, GameObject local)
    {
        var album = local.AddComponent<CardAlbum>();

        var db = Go("CardDB").AddComponent<CardDB>();
        Set(db, "itemTypes", Enum.GetValues<ServerItem.Type>().Select(t => new ItemTypeData { type = t, ItemSprite = Blank("icon" + t) }).ToArray());
        Set(db, "defaultArt", Blank("cardArt"));
        Set(db, "mapParent", map);
        var card = Go("Card");
        Host.Prefab(card);
        card.AddComponent<Card>();
        card.AddComponent<SphereCollider>().radius = 5;
        Set(db, "cardPrefab", card);
        var video = Go("Video");
        Host.Prefab(video);
        Set(video.AddComponent<Video>(), "_imagenSprite", Blank("videoImage"));
        video.AddComponent<SphereCollider>().radius = 5;
        Set(db, "videoPrefab", video);

        var sound = Go("SoundManager");
        sound.AddComponent<AudioSource>();
        Set(sound.AddComponent<SoundManager>(), "clips", new[] { new AudioClip { name = "correcta" }, new AudioClip { name = "incorrecta" } });

        var trivia = Go("Trivia", hud);
        var tc = trivia.AddComponent<TriviaController>();
        var anim = trivia.AddComponent<TriviaSM_AnimationsController>();
        var window = Go("TriviaWindow", trivia.transform, false);
        var question = Go("QuestionPanel", window.transform).transform;
        var right = Go("CorrectPanel", window.transform, false).transform;
        var wrong = Go("WrongPanel", window.transform, false).transform;
        Set(anim, "window", window);
        Set(anim, "questionPanel", question.gameObject);
        Set(anim, "correctPanel", right.gameObject);
        Set(anim, "wrongPanel", wrong.gameObject);
        tc.imagen = Add<Image>("imagen", question);
        tc.nombrePersonaje = Label("nombrePersonaje", question);
        tc.pregunta = Label("pregunta", question);
        Btn("btnTrue", question, () => tc.RespuestaUsuario(true), "Verdadero");
        Btn("btnFalse", question, () => tc.RespuestaUsuario(false), "Falso");
        Label("Text", right, "¡Correcto!");
        tc.imagenPersonaje = Add<Image>("imagenPersonaje", right);
        tc.premio = Label("premio", right);
        Label("Text", wrong, "Incorrecto");
        Set(tc, "btnReintentarPorMonedas", Btn("btnReintentarPorMonedas", wrong, tc.OtraOportunidad, "Reintentar").gameObject);
        Set(tc, "txtReintentarPorMonedas", Label("txtReintentarPorMonedas", wrong, "Otra oportunidad por 5 monedas"));
        Btn("btnClose", window.transform, tc.OnTriviaWindowClosed, "Cerrar");
        var noCoins = Popup("noCoinsPopup", hud);
        noCoins.GetComponentInChildren<Text>().text = "No tienes monedas suficientes";
        Set(tc, "noCoinsPopup", noCoins);
        Set(tc, "_cardDb", db);
        Set(tc, "localPlayer", local.GetComponent<LocalPlayer>());
        Set(tc, "AnimController", anim);

        var panel = Go("AlbumPanel", hud, false);
        Set(album, "albumPanel", panel);
        Set(album, "rowsParent", Go("Rows", panel.transform).transform);
        Btn("btnClose", panel.transform, () => panel.SetActive(false));
        var row = Go("Row");
        Host.Prefab(row);
        row.AddComponent<Button>();
        Label("Text", row.transform);
        Add<Image>("icon", row.transform);
        Set(album, "rowPrefab", row);
        Set(album, "marianPanel", PopupWith<MAdvUIsetter>("MarianPanel", hud, true).GetComponent<MAdvUIsetter>());
        Set(album, "saintPanel", PopupWith<SaintAndBlessedSetterUI>("SaintPanel", hud, true).GetComponent<SaintAndBlessedSetterUI>());
        Btn("btnAlbum", hud, album.ShowAlbum, "Álbum");
    }
}
