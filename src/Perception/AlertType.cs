namespace Perception {
    /// <summary>
    /// How an alert's message sits in its window.
    /// </summary>
    public enum AlertType {
        NoScroll,
        FreeScroll,
        VerticalScroll
    }
}
