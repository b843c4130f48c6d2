using UnityEngine;

public class TriviaSM_AnimationsController : MonoBehaviour
{
    [SerializeField] private GameObject window;
    [SerializeField] private GameObject questionPanel;
    [SerializeField] private GameObject correctPanel;
    [SerializeField] private GameObject wrongPanel;

    public void OpenTrivia() => Show(true, true, false, false);

    public void Answered(bool correct) => Show(true, false, correct, !correct);

    public void Retry() => Show(true, true, false, false);

    public void Close() => Show(false, false, false, false);

    private void Show(bool open, bool question, bool correct, bool wrong)
    {
        window.SetActive(open);
        questionPanel.SetActive(question);
        correctPanel.SetActive(correct);
        wrongPanel.SetActive(wrong);
    }
}
