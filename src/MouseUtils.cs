public class MouseUtils
{
    // Numbered as Input.GetMouseButton counts the buttons.
    public enum Button
    {
        Left = 0,
        Right = 1,
        Middle = 2
    }
}
