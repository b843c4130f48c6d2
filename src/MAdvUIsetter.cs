/*
 * Fills a detail panel from a MarianAdvocation each time the object is enabled, so data must be
 * assigned before the object is activated.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAdvUIsetter : MonoBehaviour
{
    [HideInInspector]
    public MarianAdvocation data;

    [SerializeField] private Image _Sprite = null;
    [SerializeField] private Image _Flag = null;
    [SerializeField] private Text _Name=null;
    [SerializeField] private Text _Pray = null;
    [SerializeField] private Text _Country = null;
    [SerializeField] private Text _CommemorationDate = null;
    [SerializeField] private Text correctPhrase;

    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnEnable()
    {
        if (data == null)
        {
            Debug.LogWarning("NULL card data [MAdvUIsetter]");
            return;
        }
        
       _Flag.sprite = data.countryFlag;
       _Sprite.sprite = data.art;
       _Name.text = data.name;
       // The verbatim string matches the literal characters backslash-r-backslash-n, not real line
       // breaks, so escaped breaks stored in the prayer text show as single spaces on one line.
       _Pray.text = data.prayer.Replace(@"\r\n", " ");
       _Country.text = data.country.ToString();
       _CommemorationDate.text = data.festivalDate;
       correctPhrase.text = data.correctPhrase;
       
    }
}
