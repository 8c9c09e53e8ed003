/*
 * Places a decorative platform piece at a fixed depth, and saves and restores its rotation and
 * scale as text. In the level editor, outside simulation, Start also gives the object a trigger
 * box collider sized to its sprite, a MoveComponent and a PrefabID built from its name. It then
 * parents the object under the PlatformsContainer object if it has no parent.
 * SerializeComponentData and DeserializeComponentData must stay in step: both use a tag line,
 * three Euler angles, three scale values and a closing tag line, in that order.
 */
using UnityEngine;
using System.IO;
using System.Globalization;

public class PlatformDecoElement : BaseElement
{
	public bool IsBelowElement;

	public ElementDepth myDepth = ElementDepth.PlatformDecoOverSurface;

	/// <summary>
	/// Has no body and does not call the base method, so no base registration runs for this
	/// element.
	/// </summary>
	public override void RegisterElement() { }

	public override void Start()
	{
		base.Start();
		if (ProjectConfig.IsLevelEditor && !ProjectConfig.IsLevelEditorSimulation)
		{
			// The collider is added only if missing, but its size is reset from the child sprite's
			// renderer bounds on every editor Start.
			if (this.gameObject.GetComponent<BoxCollider>() == null)
			{
				BoxCollider col = this.gameObject.AddComponent<BoxCollider>();
				col.isTrigger = true;
			}

			(this.collider as BoxCollider).size = this.GetComponentInChildren<OTSprite>().renderer.bounds.size;
			if (this.gameObject.GetComponent<MoveComponent>() == null)
			{
				this.gameObject.AddComponent<MoveComponent>();
				// The prefab id is the folder path plus the object name, so renaming the object
				// changes the id written here.
				PrefabID prefab = this.gameObject.AddComponent<PrefabID>();
				prefab.Prefab_ID = "GameElements/PlatformDeco/" + this.name;
			}

			if (mTransform.parent == null)
			{
				mTransform.parent = GameObject.Find("PlatformsContainer").transform;
			}
		}
		Vector3 position = this.mTransform.position;
		// The enum's numeric value becomes the z coordinate, in the editor and in play alike.
		position.z = (float)myDepth;
		this.mTransform.position = position;
	}

	public override void Clone(BaseElement elem)
	{
		base.Clone(elem);
		elem.gameObject.transform.localScale = this.transform.localScale;
		elem.gameObject.transform.eulerAngles = this.transform.eulerAngles;
	}

	public override void SerializeComponentData(TextWriter writer)
	{
		base.SerializeComponentData(writer);
		writer.WriteLine("<PlatformDecoElement>");
		// Casting to decimal keeps the text free of exponent notation, so 1E-05f is written as
		// 0.00001; the conversion keeps at most seven significant digits.
		writer.WriteLine(((decimal)(transform.eulerAngles.x)).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(((decimal)(transform.eulerAngles.y)).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(((decimal)(transform.eulerAngles.z)).ToString(CultureInfo.InvariantCulture));
		
		writer.WriteLine(((decimal)(transform.localScale.x)).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(((decimal)(transform.localScale.y)).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(((decimal)(transform.localScale.z)).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine("</PlatformDecoElement>");
	}

	public override void DeserializeComponentData(TextReader reader)
	{
		base.DeserializeComponentData(reader);
		// Skips the opening tag line without checking it.
		reader.ReadLine();
		ParamsObject param = DataLoader.GetOrCreateParamObject();
		// Numbers are written and read in the invariant culture, whatever the device's.
		float xr = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		float yr = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		float zr = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

		float x = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		float y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		float z = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

		// Consumes the closing tag so the reader is left at the start of the next block.
		reader.ReadLine();
		this.transform.eulerAngles = new Vector3(xr, yr, zr);
		this.transform.localScale = new Vector3(x, y, z);
	}
}
