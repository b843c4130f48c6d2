/*
 * Abstract ScriptableObject base giving subclasses a protected description string.
 */
using UnityEngine;

public abstract class QuizData : ScriptableObject {

    protected string description;
}
