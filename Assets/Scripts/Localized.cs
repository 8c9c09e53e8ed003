/*
 * Writes the TagManager string for a tag into a component's "text" property or field, which it
 * finds by reflection. Awake resolves the component and the member, then localizes at Awake or
 * Start, or waits for a manual Localize call. If no usable component is found, it logs a warning
 * and, when destroyWhenDone is set, removes itself.
 */
using UnityEngine;
using System;
using System.Reflection;
using Tag=Tags.Text;

public class Localized : MonoBehaviour {
	public enum When {
		Awake, Start, Manual
	}
	
	public Tag tag;
	public Component component;
	public When whenToInitialize = When.Start;
	public bool destroyWhenDone = true;
	private Type objType;
	private FieldInfo fieldInfo;
	private PropertyInfo propertyInfo;
	private static BindingFlags BINDINGFLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
	
	void Awake () {
		if(component == null) {
			// When no component is assigned, the lookup tries guiText first and then a TextMesh on
			// the same GameObject.
			component = guiText;
		}
		
		
		if(component == null) {
			component = gameObject.GetComponent(typeof(TextMesh)) as TextMesh;
		}

		if (component != null) {
			objType = component.GetType();
			// The lookup is case-sensitive, so only a member named exactly "text" matches.
			fieldInfo = objType.GetField("text",BINDINGFLAGS);
			propertyInfo = objType.GetProperty("text",BINDINGFLAGS);
			if((fieldInfo == null) && (propertyInfo == null)) {
				component = null;
				Debug.LogWarning("Localized component references a component that does not have the required field: text");
			}
		}
		
		if (component == null) {
			Debug.LogWarning("Localized component unable to locate a localizable component");
			if(destroyWhenDone) {
				Destroy(this);
			}
			return;
		}
		
		if(whenToInitialize == When.Awake) {
			Localize();
			return;
		}
	}
	
	void Start () {
		if(whenToInitialize == When.Start) {
			Localize();
		}
	}
	
	public void Localize () {
		Set(TagManager.instance.Get(tag));
		if(destroyWhenDone) {
			Destroy(this);
		}
	}
	
	private void Set(object value) {
		// A property is preferred over a field when both exist.
		if(propertyInfo != null) {
			propertyInfo.SetValue(component, value, null);
		} else if(fieldInfo != null) {
			fieldInfo.SetValue(component, value);
		}
	}
}
