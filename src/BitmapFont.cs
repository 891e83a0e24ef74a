using System;
using UnityEngine;

[Serializable]
public class BitmapFont
{
    public Font Font;
    public Material Material;
}
