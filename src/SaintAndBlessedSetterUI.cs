/*
 * Fills a saint or blessed detail panel each time the object is enabled, using direct fields of
 * data plus a JSON description.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SaintAndBlessedSetterUI : MonoBehaviour
{
    [HideInInspector]
    public MarianAdvocation data;

    public Image image;
    public Image flag;
    public Text name;
    public Text DateOfBirth; //No confundir con Datatype::Date
    public Text Commemoration;
    public Text Phrase;
    public Text Place;
    public Text Abstract;
    public Text Country;
    public Text correctPhrase;

    void OnEnable()
    {
        if (data == null)
        {
            Debug.LogWarning("DATA NULL EN DETALLES [SaintAndBlessedSetterUI]");
            return;
        }
        
        // data.description must hold JSON. Country, abstract text and place come from it, while
        // the remaining fields are read straight from data. Invalid JSON throws here, before any
        // field is set.
        SaintAndBlessedDescription saintDescription =
            JsonConvert.DeserializeObject<SaintAndBlessedDescription>(data.description);
        
        flag.sprite = data.countryFlag; //IMG BANDERA
        image.sprite = data.art;   //IMG DEL SANTO
        // DateOfBirth shows the century field.
        DateOfBirth.text = data.century;
        name.text = data.name;
        Phrase.text = data.phrase;
        Country.text = saintDescription.country; //PAIS DE ORIGEN
        Commemoration.text = data.commemoration;
        Abstract.text = saintDescription.abstractText; //ABSTRACTO
        Place.text = saintDescription.place; //LUGAR DE ORIGEN
        correctPhrase.text = data.correctPhrase;
        
    }
}
