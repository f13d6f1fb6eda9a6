/*
 * Serializable quiz question holding its answers, display colour and string-keyed links, with both
 * collections starting empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Question
{
    public int id;
    public bool multipleChoice;
    public string caption;
    public SerializableColor color;
    public List<Answer> answers = new List<Answer>();
    public Dictionary<string, string> links = new Dictionary<string, string>();
}
