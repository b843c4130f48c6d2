// Stand-in for the Unity scene "InGame": the rankings part.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void Rankings(Transform hud)
    {
        var panel = Go("RankingsPanel", hud, false);
        var view = panel.AddComponent<RankView>();
        Set(panel.AddComponent<RankManager>(), "_view", view);
        foreach (var (kind, tab) in new[] { ("Players", "Jugadores"), ("Countries", "Países"), ("Eteams", "eTeams") })
        {
            var v = Go("View" + kind, panel.transform, kind == "Players").transform;
            Set(view, "_view" + kind, v.gameObject);
            Set(view, "podium" + kind, Enumerable.Range(1, 3).Select(i => Podium("Podium" + i, v)).ToArray());
            Set(view, "_list" + kind + "Parent", Go("List", v).transform);
            Set(view, "_list" + kind + "Prefab", Row<RankedEntityView>("Row"));
            Set(view, "btnGet" + kind, Btn("btnGet" + kind, panel.transform, null, tab));
        }
        Set(view, "_myListPrefab", Row<RankedEntityView>("MyPlace"));
        Btn("btnClose", panel.transform, () => panel.SetActive(false));
        Btn("btnRankings", hud, () => panel.SetActive(true), "Rankings");
    }

    // A podium place: its first two children (place, nickname) stay hidden until RankView fills it.
    static RankedEntityView Podium(string name, Transform parent)
    {
        var e = Fill(Go(name, parent).AddComponent<RankedEntityView>());
        for (int i = 0; i < 2; i++) e.transform.GetChild(i).gameObject.SetActive(false);
        return e;
    }
}
