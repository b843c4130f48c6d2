/*
 * Builds the album list from the card ids given through AddCards plus the items collected in
 * trivia, with one pooled row for each id that CardDB knows. Clicking a row opens the Marian or
 * the saint panel for that card; other card kinds open nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CardAlbum : MonoBehaviour
{
    [SerializeField] private GameObject albumPanel;
    [SerializeField] private Transform rowsParent;
    [SerializeField] private GameObject rowPrefab;
    [SerializeField] private MAdvUIsetter marianPanel;
    [SerializeField] private SaintAndBlessedSetterUI saintPanel;

    private readonly List<int> _ids = new List<int>();
    private readonly List<GameObject> _rows = new List<GameObject>();

    public void AddCards(int[] ids)
    {
        _ids.AddRange(ids);
    }

    public void ShowAlbum()
    {
        albumPanel.SetActive(true);
        foreach (var row in _rows) row.Recycle();
        _rows.Clear();
        // Ids are not merged, so an id present in both sources, or added twice, gets one row per
        // occurrence; ids CardDB cannot find are skipped.
        foreach (var id in _ids.Concat(TriviaController.Instance.listaItemColeccionados.Select(i => i.itemId)))
        {
            var card = CardDB.Instance.SearchByID(id);
            if (card == null) continue;
            var row = ObjectPool.Spawn(rowPrefab, rowsParent);
            _rows.Add(row);
            row.name = "Card" + id;
            row.GetComponentInChildren<Text>().text = card.name;
            row.GetComponentInChildren<Image>().sprite = card.icon;
            var button = row.GetComponent<Button>();
            // A row object may still carry listeners from an earlier use, so they are dropped and
            // the click opens only this card.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => ShowCard(card));
        }
    }

    private void ShowCard(CardData card)
    {
        if (!(card is MarianAdvocation m)) return;
        MonoBehaviour panel = saintPanel;
        if (m.type == MarianAdvocation.AdvocationType.MarianAdvocation)
        {
            marianPanel.data = m;
            panel = marianPanel;
        }
        else
        {
            saintPanel.data = m;
        }
        // Turning the panel off and on runs its enable handlers again, so an already open panel
        // reloads the new data.
        panel.gameObject.SetActive(false);
        panel.gameObject.SetActive(true);
    }
}
