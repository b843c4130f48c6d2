/*
 * Defines a card asset kind for biblical figures. Init fills the base card fields, then the book,
 * reading, category, testament and the three quiz phrases, and finally picks the icon from the
 * testament. The overrides report the card's class, a two-letter testament tag, a fixed subtype
 * label and the book as a one-line summary.
 */
using UnityEngine;

	[System.Serializable]  //System.Serializable -> Guarda el objeto con sus atributos : para luego instanciar una nueva carta
	[CreateAssetMenu(fileName = "Biblical", menuName = "Interactables/Biblical")]  //Crea II botón superior derecho
    public class Biblical : CardData			// CardData es el padre de los otros atributos de carta : Biblical
	{
		public string book;
		public string read;
        public string category;
        public BiblicalType type;
        
        public string wrongPhrase1;
        public string correctPhrase;
        public string wrongPhrase2;

        public void Init(int iD, Sprite art, string name, string description, Rarity rarity, string onPickUpPlay, string book, string read, string category,
            BiblicalType type, string alpha2code, QuestionData question)
        {
            // Order matters: SetIcon runs last because it reads type, which is only set after this
            // base Init call.
            Init(iD, art, name, description, rarity, onPickUpPlay, alpha2code);
            this.book = book;
            this.read = read;
            this.category = category;
            this.type = type;
            
            // The phrases are copied out of question, so question must not be null.
            this.wrongPhrase1 = question.wrongPhrase1;
            this.wrongPhrase2 = question.wrongPhrase2;
            this.correctPhrase = question.correctPhrase;

            SetIcon();
        }

        public enum BiblicalType
        {
            OldTestament,
            NewTestament
        }
        
        public override System.Type GetCardClassType()
        {
            return typeof(Biblical);
        }

        public override string GetInitials()
        {
            // NewTestament gives "NT" and OldTestament gives "OT"; the empty string is reached
            // only for a value outside the enum.
            if (this.type.Equals(BiblicalType.NewTestament))
                return "NT";
            else if (this.type.Equals(BiblicalType.OldTestament))
                return "OT";
            else
                return "";
        }

        public override string GetCardSubType() => "Personaje Bíblico";

        public override string GetOneLinerInfo()
        {
            return book;
        }

        //Implementación de la clase virtual SetIcon
        public override void SetIcon()
        {
            // Any type other than NewTestament gets the OldTestament sprite, and CardDB.Instance
            // must already exist when this runs.
            if (this.type == BiblicalType.NewTestament)
            {
                this.icon = CardDB.Instance.GetItemTypeData(ServerItem.Type.NewTestament).ItemSprite;
            }
            else
            {
                this.icon = CardDB.Instance.GetItemTypeData(ServerItem.Type.OldTestament).ItemSprite;
            }
        }
    }
