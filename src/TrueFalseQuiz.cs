/*
 * Declares a Quiz subtype that adds no members of its own.
 */
using UnityEngine;

public class TrueFalseQuiz : Quiz
{
}
