// Stand-in for the vehicle physics asset: its shared settings.

// Instance and instance are the same object, set at declaration so it is never null.
public class RCC_Settings
{
    public enum Units { KMH, MPH }
    public enum UIType { UI, None }
    public enum ControllerType { Keyboard, Mobile }

    public static RCC_Settings instance = new RCC_Settings();

    public static RCC_Settings Instance { get { return instance; } }

    public Units units = Units.KMH;
    public UIType uiType = UIType.UI;
    public ControllerType controllerType = ControllerType.Keyboard;
    public float fixedTimeStep = 0.02f;
}
