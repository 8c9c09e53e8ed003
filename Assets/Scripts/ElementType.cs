/// <summary>
/// Keys of the element registry in GameController.
/// </summary>
public enum ElementType
{
    BugElement, BigJuicyBugElement, HookPointElement, PhysicElement, MovingElement, PlatformBaseElement,
    ColorChanger, ColorSensitive, DangerousElement, RotatingElement, StarElement, StarGroupeElement, TutoElement
}
