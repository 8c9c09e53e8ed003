/*
 * Writes the TagManager string for a tag into the component member named by method, which it finds
 * by reflection. Awake resolves that member. Localize then runs at Awake or Start, or only when
 * called for Manual. Unlike Localized, there is no fallback component: a null component logs a
 * warning and, when destroyWhenDone is set, removes this behaviour.
 */
using System;
using System.Reflection;
using UnityEngine;

public class LocalizedMethod : MonoBehaviour {
	public enum When {
		Awake, Start, Manual
	}
	
	public Tags.Text tag;
	public Component component;
	public string method;
	public When whenToInitialize = When.Start;
	public bool destroyWhenDone = true;
	private Type objType;
	private FieldInfo fieldInfo;
	private PropertyInfo propertyInfo;
	private static BindingFlags BINDINGFLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
	
	void Awake () {
		if (component != null) {
			objType = component.GetType();
		
			// Despite its name, method is looked up only as a field or property, matched
			// case-sensitively; methods are not searched.
			fieldInfo = objType.GetField(method,BINDINGFLAGS);
			propertyInfo = objType.GetProperty(method,BINDINGFLAGS);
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
		// The property wins when both a property and a field share the name.
		if(propertyInfo != null) {
			propertyInfo.SetValue(component, value, null);
		} else if(fieldInfo != null) {
			fieldInfo.SetValue(component, value);
		}
	}
}
