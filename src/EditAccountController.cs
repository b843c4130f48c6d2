/*
 * Cycles a character renderer through a list of skin materials and saves the chosen one's name as
 * the user's tipo on the server; SetEditSkins must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EditAccountController : MonoBehaviour
{
    public Action<Material> onSkinUpdated;
    private SkinnedMeshRenderer _renderer;
    private List<Material> _skins;
    private int _index;

    public void SetEditSkins(SkinnedMeshRenderer renderer, IEnumerable<Material> materials)
    {
        _renderer = renderer;
        _skins = materials.ToList();
        // IndexOf gives -1 when the current material is not in the list, so the cursor falls back
        // to 0.
        _index = Math.Max(0, _skins.IndexOf(renderer.material));
    }

    public void NextSkin() => StepSkin(1);

    public void PreviousSkin() => StepSkin(-1);

    private void StepSkin(int step)
    {
        // Adding Count keeps the result non-negative: with 3 skins, stepping back from 0 gives (0
        // - 1 + 3) % 3 = 2. An empty list divides by zero.
        _index = (_index + step + _skins.Count) % _skins.Count;
        _renderer.material = _skins[_index];
        onSkinUpdated?.Invoke(_skins[_index]);
    }

    public void SaveSkin()
    {
        var user = GameManager.Instance.User;
        // The local user's tipo changes before the server answers, and the answer is only logged.
        user.tipo = _skins[_index].name;
        var data = new JSONObject();
        data.AddField("playerId", user.id);
        data.AddField("tipo", user.tipo);
        FindObjectOfType<AuthService>().UpdateAccount(data, res => Debug.Log("updateAccount: " + res));
    }
}
