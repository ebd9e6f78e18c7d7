namespace Vallerio.DataSlave.UI {
  /// <summary>
  /// Provides a static class to be used for globaly controlling application behavior
  /// </summary>
  public static class Preferences {
    #region Help Settings
    /// <summary>
    /// Gets or sets whether help is enabled in the current context.
    /// </summary>
    public static bool HelpEnabled {
      // Defaults to true. This is a plain static field with no locking or change notice, so
      // readers must read it again each time.
      get { return _helpEnabled; }
      set { _helpEnabled = value; }
    }
    /// <summary>
    /// Backing field for HelpEnabled
    /// </summary>
    static private bool _helpEnabled = true;
    #endregion Help Settings
  }
}
