/*
 * Holds a text entry paired with an integer weight.
 */
using UnityEngine;

//字库：数据结构
public class Word{
    public Word(string text, int weight)
    {
        this.text = text;
        this.weight = weight;
    }
    public string text;
    public int weight;
}
