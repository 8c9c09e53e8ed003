/*
 * Writes and reads one scene element as a block of text lines: an opening tag line, the prefab
 * identifier, the base component data, the data of each optional specialised component found on
 * the object, and then a closing tag line. LoadObjectData mirrors WriteObjectData step for step,
 * so the two component sequences must stay in the same order. If a component is added, removed or
 * reordered on one side only, every line read after that point is misaligned. After a load, the
 * reader sits just past the element's closing line, ready for the next element.
 */
using System.IO;
using UnityEngine;

public class ElementObjectSerializer
{
    public static void WriteObjectData(TextWriter writer, Transform child)
    {
        writer.WriteLine("<ElementObject>");
        // The object must carry a PrefabID component, since its result is used without a null
        // check; this identifier is the line LoadObjectData later passes to
        // DataLoader.CreateElement.
        writer.WriteLine(child.gameObject.GetComponent<PrefabID>().Prefab_ID);
        BaseElement.SerializeBaseComponentData(writer, child.gameObject);

        // Serialize Specific Components 

        MovingElement mb = child.GetComponent<MovingElement>();
        if (mb != null)
        {
            mb.SerializeComponentData(writer);
        }

        ColorWearerBase wb = child.GetComponent<ColorWearerBase>();
        if (wb != null)
        {
            wb.SerializeComponentData(writer);
        }

        StarElement se = child.GetComponent<StarElement>();
        if (se != null)
        {
            se.SerializeComponentData(writer);
        }

        GroundElement ge = child.GetComponent<GroundElement>();
        if (ge != null)
        {
            ge.SerializeComponentData(writer);
        }

        GrassElement grasse = child.GetComponent<GrassElement>();
        if (grasse != null)
        {
            grasse.SerializeComponentData(writer);
        }

        TutoBaseElement tbe = child.GetComponent<TutoBaseElement>();
        if (tbe != null)
        {
            tbe.SerializeComponentData(writer);
        }

        DangerPostElement dpe = child.GetComponent<DangerPostElement>();
        if (dpe != null)
        {
            dpe.SerializeComponentData(writer);
        }

        StarGroupeElement sgpe = child.GetComponent<StarGroupeElement>();
        if (sgpe != null)
        {
            sgpe.SerializeComponentData(writer);
        }

        PlatformDecoElement pde = child.GetComponent<PlatformDecoElement>();
        if (pde != null)
        {
            pde.SerializeComponentData(writer);
        }

        RailElement re = child.GetComponent<RailElement>();
        if (re != null)
        {
            re.SerializeComponentData(writer);
        }

        // End 
        writer.WriteLine("</ElementObject>");
    }

    public static GameObject LoadObjectData(TextReader reader, bool isLevelEditor)
    {
        // Discards the opening tag line without checking what it contains.
        reader.ReadLine();

        string prefab_name = reader.ReadLine();

        // The new object's components come from the created element, so the checks below read the
        // same blocks that were written only when its component set matches the saved object's.
        GameObject go = DataLoader.CreateElement(prefab_name, isLevelEditor);

        BaseElement.DeserializeBaseComponentData(reader, go);

        // Deserialize Specific Components 

        MovingElement mb = go.GetComponent<MovingElement>();
        if (mb != null)
        {
            mb.DeserializeComponentData(reader);

            // In the level editor the path is shown only after its data has been read, so the
            // display reflects the loaded values.
            if (isLevelEditor)
                mb.DisplayPath();
        }

        ColorWearerBase wb = go.GetComponent<ColorWearerBase>();
        if (wb != null)
        {
            wb.DeserializeComponentData(reader);
        }

        StarElement se = go.GetComponent<StarElement>();
        if (se != null)
        {
            se.DeserializeComponentData(reader);
        }

        GroundElement ge = go.GetComponent<GroundElement>();
        if (ge != null)
        {
            ge.DeserializeComponentData(reader);
        }

        GrassElement grasse = go.GetComponent<GrassElement>();
        if (grasse != null)
        {
            grasse.DeserializeComponentData(reader);
        }

        TutoBaseElement tbe = go.GetComponent<TutoBaseElement>();
        if (tbe != null)
        {
            tbe.DeserializeComponentData(reader);
        }

        DangerPostElement dpe = go.GetComponent<DangerPostElement>();
        if (dpe != null)
        {
            dpe.DeserializeComponentData(reader);
        }

        StarGroupeElement sge = go.GetComponent<StarGroupeElement>();
        if (sge != null)
        {
            sge.DeserializeComponentData(reader);
        }

        PlatformDecoElement pde = go.GetComponent<PlatformDecoElement>();
        if (pde != null)
        {
            pde.DeserializeComponentData(reader);
        }

        RailElement re = go.GetComponent<RailElement>();
        if (re != null)
        {
            re.DeserializeComponentData(reader);
        }

        // End 
        reader.ReadLine();

        // The closing tag line has already been consumed unread, leaving the reader at the start
        // of whatever follows this element.
        return go;
    }
}
