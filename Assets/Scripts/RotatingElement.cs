/*
 * Spins myRotationTransform about one local axis at myRotationSpeed degrees per second in each
 * UpdateElement. If myInitialAngleIsRandom is set, Start first turns it to a random angle on that
 * axis. With the default speed of 90 and a frame of 0.02 s, each update turns it 1.8 degrees.
 */
using System;
using System.Xml.Serialization;
using Hive.Config;
using Hive.EditorAdapter;
using AudioSwitch;
using UnityEngine;

public class RotatingElement : BaseElement 
{
    public Transform myRotationTransform;
    public float myRotationSpeed = 90;
    public RotationAxis myRotationAxis = RotationAxis.Y;
    public bool myInitialAngleIsRandom = true;

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<RotatingElement>(ElementType.RotatingElement, this, gameObject.GetInstanceID());
    }

    public override bool IsUpdatable()
    {
        return true;
    }

    public override void Start()
    {
        base.Start();

        // Applied once, from 0 to 360 degrees, on the chosen axis only. Any other axis value
        // leaves the angle unchanged.
        if (myInitialAngleIsRandom)
        {
            Vector3 rot = Vector3.zero;
            switch (myRotationAxis)
            {
                case RotationAxis.X:
                    rot.x = UnityEngine.Random.Range(0f, 360f);
                    break;
                case RotationAxis.Y:
                    rot.y = UnityEngine.Random.Range(0f, 360f);
                    break;
                case RotationAxis.Z:
                    rot.z = UnityEngine.Random.Range(0f, 360f);
                    break;
            }

            myRotationTransform.Rotate(rot);
        }

    }
    public override void UpdateElement()
    {
        if (myRotationTransform != null)
        {
            Vector3 rot = Vector3.zero;
            switch (myRotationAxis)
            {
                case RotationAxis.X:
                    rot.x = myRotationSpeed * Time.deltaTime;
                    break;
                case RotationAxis.Y:
                    rot.y = myRotationSpeed * Time.deltaTime;
                    break;
                case RotationAxis.Z:
                    rot.z = myRotationSpeed * Time.deltaTime;
                    break;
            }

            myRotationTransform.Rotate(rot);
        }
    }

}
