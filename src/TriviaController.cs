/*
 * Runs the quiz that guards a collectible card. Showing a card requests a question from
 * TriviaService, and the reply fills the panel and opens it. An answer is sent back to the server;
 * a wrong one also fetches a new question and marks the card dirty, which blocks reopening until
 * coins are spent on a retry. Closing the window rewards the card on success, or destroys it after
 * an answer that was not followed by a retry. Server replies for pickup and discard recycle the
 * current card.
 */
using System.Collections.Generic;
using Assets.Scripts.Trivia;
using Networking.Services;
using Newtonsoft.Json;
using NorviRen.FollowDORLATRA;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;
using UnityEngine.UI;

public class TriviaController : MonoBehaviour
{
    public static TriviaController Instance { get; private set; } //Instancia singleton

    [SerializeField] private LocalPlayer localPlayer = null;

    private Question preguntaActiva = null;

    private Card cartaActual = null;
    private bool cartaActualObtenida = false;

    /// <summary>
    /// Set true only when PreguntaServidor opens the panel and false again on close, so
    /// MostrarTrivia ignores new cards meanwhile.
    /// </summary>
    private bool isTriviaOpened = false;

    private MapItem itemSeleccionado;
    [SerializeField] private CardDB _cardDb;
    public List<MapItem> listaItemColeccionados = new List<MapItem>();

    public Image imagen;
    public Text pregunta;
    public Text aclaracion;
    public Text nombrePersonaje;

    [Header("CANTIDAD DE CHANCES PARA OBTENER ITEM")]

    [Header("CONTROLES PREGUNTA TRIVIA")]
    [SerializeField] private TriviaSM_AnimationsController AnimController = null;
    [SerializeField] private uint cantidadDeMonedasAPagar = 5;
    [SerializeField] private GameObject btnReintentarPorMonedas = null;
    [SerializeField] private Text txtReintentarPorMonedas = null;
    [SerializeField] private GameObject noCoinsPopup;
    
    /// <summary>
    /// Set by RespuestaUsuario and cleared by OtraOportunidad and OnTriviaWindowClosed;
    /// PreguntaServidor will not open the panel while it is true.
    /// </summary>
    private bool answerAttempt = false;

    [Header("CONTROLES RESULTADO TRIVIA")]
    public Image imagenPersonaje;
    public Text premio;
    
    
    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("No se permiten dos instancias del singleton 'TriviaController.Instance'");
            Destroy(this.gameObject);
            return;
        }

        Instance = this; //Para no tener que traerlo en cada carta
    }
    
    // Start is called before the first frame update
    void Start()
    {
        this.isTriviaOpened = false;
            // Falls back to a scene search when localPlayer was not assigned in the inspector.
            if(null == localPlayer) 
                localPlayer = FindObjectOfType<LocalPlayer>();
    }

    public void MostrarTrivia(Card card)
    {
        Debug.LogWarning("IS TRIVIA OPEN " + isTriviaOpened);
        if(isTriviaOpened) return;
        
        // The card becomes current before the dirty check, so a dirty card still replaces
        // cartaActual even though no question is requested.
        this.cartaActual = card;
        if(cartaActual.IsDirty) return;
        
        cartaActualObtenida = answerAttempt = false;
        itemSeleccionado = card.temporalData;
        // The player id is parsed from text with int.Parse, so a non-numeric ID throws.
        ObtenerPregunta(itemSeleccionado, int.Parse(localPlayer.humanPlayerData.ID));
    }

    public void OnTriviaWindowClosed()
    {
        this.isTriviaOpened = false;

        if(this.cartaActualObtenida)
            this.cartaActual.OnTriviaSucceeded();

        if(answerAttempt)
        {
            // answerAttempt is still set only if the player answered and did not buy a retry;
            // closing then destroys the card, and after a correct answer this follows
            // OnTriviaSucceeded.
            this.cartaActual.DestroyCard();
        }

        this.AnimController.Close();
        answerAttempt = false;
        
    }

    public void RespuestaUsuario(bool Respuesta)
    {
        JSONObject sentData = new JSONObject();
        
        answerAttempt = true;
        
        // The bool answer is compared with the question's correctAnswer, so each question is
        // answered with true or false.
        cartaActualObtenida = Respuesta == preguntaActiva.correctAnswer;
        this.AnimController.Answered(cartaActualObtenida);
        
        sentData.AddField("playerId", int.Parse(localPlayer.humanPlayerData.ID));
        sentData.AddField("questionId", preguntaActiva.id.ToString());
        
        if (!cartaActualObtenida) 
        {
            SoundManager.Instance.PlayOneShot("incorrecta");
            sentData.AddField("responseCorrect", "false");
            
            TriviaService.SetAnswer(sentData, RespuestaUsuarioGuardada);
            
            // Because answerAttempt is already true, the reply to this request only refreshes the
            // texts and image; it does not reopen the panel.
            ObtenerPregunta(itemSeleccionado, int.Parse(localPlayer.humanPlayerData.ID)); //preguntamos de nuevo
            
            cartaActual.IsDirty = true;
        } 
        else
        {
            sentData.AddField("responseCorrect", "true");

            SoundManager.Instance.PlayOneShot("correcta");
            
            TriviaService.SetAnswer(sentData, RespuestaUsuarioGuardada);
        }
    }

    private void RemoveItem(MapItem item)
    {
        //Recycle IF FOUND
        cartaActual.Recycle();
    }
    
    public void PickUpItem(JSONObject res)
    {
        // Server replies carry the result in their first element: success is parsed as a bool, and
        // message is logged on failure.
        if (bool.Parse(res[0]["success"].ToString()))
        {
            UnityEngine.Debug.Log("************CORRECTO***********");
            UnityEngine.Debug.Log("id= " + res[0]);
            
            // RemoveItem recycles the current card, and the item is then kept in
            // listaItemColeccionados.
            RemoveItem(itemSeleccionado);
            listaItemColeccionados.Add(itemSeleccionado);
        }
        else
        {
            UnityEngine.Debug.Log("************INCORRECTO***********");
            UnityEngine.Debug.Log("PickUpItem failed. " + res[0]["message"]);
        }
    }

    public void DiscardItem(JSONObject res)
    {
        if (bool.Parse(res[0]["success"].ToString()))
        {
            UnityEngine.Debug.Log("************CORRECTO***********");
            RemoveItem(itemSeleccionado);
        }
        else
        {
            UnityEngine.Debug.Log("************INCORRECTO***********");
            UnityEngine.Debug.Log("discardItem failed. " + res[0]["message"]);
        }
    }

    private void RespuestaUsuarioGuardada(JSONObject res)
    {
        if (bool.Parse(res[0]["success"].ToString()))
        {
        }
    }
    
    public void ObtenerPregunta(MapItem item,int playerId) 
    {
        JSONObject sentData = new JSONObject();
        sentData.AddField("itemId",item.itemId.ToString());
        sentData.AddField("playerId", playerId.ToString());
        Debug.Log("<color=yellow> Se pide pregunta -> " + sentData + "</color>");
        TriviaService.GetQuestion(sentData, PreguntaServidor);
    }

    private void PreguntaServidor(JSONObject res)
    {
        Debug.LogWarning("<color=brown> res pregunta->" + res + "</color>");
        if (bool.Parse(res[0]["success"].ToString()))
        {
            preguntaActiva = JsonConvert.DeserializeObject<Question>(res[0]["question"].ToString());
            pregunta.text = preguntaActiva.question;
            // The question's itemId is overwritten with the selected item's id, and the name,
            // image and prize text are all looked up in _cardDb by that id.
            preguntaActiva.itemId = itemSeleccionado.itemId;
            
            nombrePersonaje.text = "<color=#769E6B><b>¡Hola!</b></color> Soy " + _cardDb.GetItem(itemSeleccionado.itemId).ItemName;

            imagenPersonaje.sprite = imagen.sprite = _cardDb.SearchByID(itemSeleccionado.itemId).art;
            premio.text = _cardDb.GetItem(itemSeleccionado.itemId).ItemName;

            if (!this.answerAttempt && !cartaActual.IsDirty)
            {
                this.isTriviaOpened = true;
                AnimController.OpenTrivia();
            }

        }
        else
        {
            Debug.Log("Ocurrió un problema al recuperar la respuesta del servidor.");
        }
    }

    public void OtraOportunidad()
    {
        // With the default cost of 5, 12 coins become 7 and the new total is sent through
        // NetworkPlayersManager; with 4 coins, only the no-coins popup is shown.
        if (localPlayer.localPlayerData.Coins >= cantidadDeMonedasAPagar)
        {
            localPlayer.localPlayerData.Coins -= cantidadDeMonedasAPagar;

            FindObjectOfType<NetworkPlayersManager>().SendLocalPlayerStatus(localPlayer, Enums.DataSource.SocketIO);
            AnimController.Retry();
            answerAttempt = false;

            // Clearing answerAttempt and IsDirty lets a later close keep the card and lets
            // MostrarTrivia accept it again.
            cartaActual.IsDirty = false;
        }
        else
        {
            ShowNotEnoughCoins();
        }
    }

    private void ShowNotEnoughCoins()
    {
        this.noCoinsPopup.SetActive(true);
    }
    
    private void ResetText()
    {
        this.nombrePersonaje.text = "";
        this.pregunta.text = null;
    }
}
