/*
 * Base for level elements that carry a CameleonColor: it stores the color, copies it on clone and
 * writes it as a tagged text block. The block is an opening tag, the color name unless the default
 * color is used, and a closing tag. Reading is driven by the level version: older levels map
 * legacy color names and may hold a color line that must be skipped.
 */
using System;
using System.IO;
using UnityEngine;

public abstract class ColorWearerBase : BaseElement
{
    public CameleonColor myColor = CameleonColor.Grey;
    public bool IsUsingDefaultColor = false;

    public override void SetCreateValues()
    {
        base.SetCreateValues();
        myColor = CameleonColor.Grey;
    }

    public virtual void SetColor(CameleonColor NewColor)
    {
        myColor = NewColor;
    }

    public CameleonColor GetColor()
    {
        return myColor;
    }

    public virtual void UpdateMatColor() { }

    public override void SerializeComponentData(TextWriter writer)
    {
        base.SerializeComponentData(writer);

        writer.WriteLine("<ColorWearerBase>");

        // Default-color elements write no color line, and reading must match this by consuming no
        // line for them in newer versions.
        if (IsUsingDefaultColor == false)
        {
            writer.WriteLine(myColor.ToString());
        }

        writer.WriteLine("</ColorWearerBase>");
    }

    public override void DeserializeComponentData(TextReader reader)
    {
        base.DeserializeComponentData(reader);

        // Consumes the opening tag without checking it.
        reader.ReadLine();
		ParamsObject Params = DataLoader.GetOrCreateParamObject();
        if (IsUsingDefaultColor == false)
        {
            if (Params.mCurrentLevelVersion < 8)
            {
                // Levels before version 8 used old names, which are mapped here; a name outside
                // this list leaves myColor unchanged.
                switch (reader.ReadLine())
                {
                    case "Yellow": myColor = CameleonColor.ReboundType; break;
                    case "Red": myColor = CameleonColor.StickyType; break;
                    case "Blue": myColor = CameleonColor.PorousType; break;
                    case "Orange": myColor = CameleonColor.Grey; break;
                    case "Green": myColor = CameleonColor.Grey; break;
                    case "Purple": myColor = CameleonColor.Grey; break;
                    case "Grey": myColor = CameleonColor.Grey; break;
                    case "White": myColor = CameleonColor.SlideType; break;
                }
            }
            else
            {
                // Enum.Parse throws ArgumentException for an unknown name and
                // ArgumentNullException at end of stream.
                myColor = (CameleonColor)Enum.Parse(typeof(CameleonColor), reader.ReadLine());
            }
        }
        else
        {
            if (Params.mCurrentLevelVersion < 11)
            {
                // Before version 11 a color line was written even for default-color elements, so
                // it is read and discarded to stay aligned.
                reader.ReadLine();
            }
        }

        // Consumes the closing tag so the next component reads from its own block.
        reader.ReadLine();
    }

    /// <summary>
    /// The cast throws InvalidCastException if elem is not a ColorWearerBase.
    /// </summary>
    public override void Clone(BaseElement elem)
    {
        base.Clone(elem);

        ((ColorWearerBase)elem).myColor = myColor;
    }
}
