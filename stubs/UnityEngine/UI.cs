// Stand-in for Unity's UI components (engine stub).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
}

public class Text : Graphic
{
    public string text = "";
}

public class Image : Graphic
{
    public Sprite sprite;
}

public class Selectable : MonoBehaviour
{
    public bool interactable = true;
}

public class Button : Selectable
{
    public UnityEvent onClick = new();

    public void Press()
    {
        if (isActiveAndEnabled && interactable) onClick.Invoke();
    }
}

public class Toggle : Selectable
{
    [SerializeField] bool _isOn;
    public UnityEvent<bool> onValueChanged = new();

    public bool isOn
    {
        get => _isOn;
        set
        {
            if (_isOn == value) return;
            _isOn = value;
            onValueChanged.Invoke(value);
        }
    }
}

public class InputField : Selectable
{
    public enum InputType
    {
        Standard, AutoCorrect, Password
    }

    [SerializeField] string _text = "";
    public InputType inputType;
    public UnityEvent<string> onValueChanged = new();
    public UnityEvent<string> onEndEdit = new();

    public string text
    {
        get => _text;
        set
        {
            if (_text == (value ??= "")) return;
            _text = value;
            onValueChanged.Invoke(value);
        }
    }

    /// <summary>
    /// The body is empty here, so nothing is redrawn; in Unity, ForceLabelUpdate refreshes the
    /// field's displayed text to match its current value.
    /// </summary>
    public void ForceLabelUpdate() { }
}

public class Dropdown : Selectable
{
    public class OptionData
    {
        public string text;
        public Sprite image;
    }

    public List<OptionData> options = new();
    public Text captionText;
    [SerializeField] int _value;
    public UnityEvent<int> onValueChanged = new();

    public int value
    {
        get => _value;
        set
        {
            value = Mathf.Clamp(value, 0, options.Count - 1);
            if (_value == value || options.Count == 0) return;
            _value = value;
            UpdateCaption();
            onValueChanged.Invoke(value);
        }
    }

    public void AddOptions(List<OptionData> list)
    {
        options.AddRange(list);
        UpdateCaption();
    }

    public void ClearOptions()
    {
        options.Clear();
        _value = 0;
        UpdateCaption();
    }

    void UpdateCaption()
    {
        if (captionText) captionText.text = _value < options.Count ? options[_value].text : "";
    }
}
