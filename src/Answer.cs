/*
 * Serializable answer option holding its caption, correctness and user tick state.
 */
using System;

[Serializable]
public class Answer
{
    public int id;
    public string caption;
    public bool isTrue;
    public bool tickedByUser;
}
