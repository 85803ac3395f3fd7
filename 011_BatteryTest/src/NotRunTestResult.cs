using BatteryTest.Properties;

/// <summary>
/// Result of the system voltage check.
/// </summary>
public partial class NotRunTestResult : ResultBase, IResultSection, IResultItem, IResultRated {
  /// <summary>
  /// Initializes a new instance of the <see cref="NotRunTestResult"/> class.
  /// </summary>
  public NotRunTestResult() {
    // Starts flagged as an error; nothing in this class clears the flag, so the item shows only
    // its description until something else does.
    this.Error = true;
  }

  #region IResultSection Members

  /// <summary>
  /// Gets a value indicating whether this <see cref="NotRunTestResult"/> is error.
  /// </summary>
  /// <value><c>true</c> if error; otherwise, <c>false</c>.</value>
  public bool Error {
    get {
      return this.hasError;
    }

    private set {
      this.hasError = value;
    }
  }

  /// <summary>
  /// Gets the description.
  /// </summary>
  /// <value>The description.</value>
  public string Description {
    get {
      return Resources.SystemVoltageTesting;
    }
  }

  /// <summary>
  /// Gets the enum value.
  /// </summary>
  /// <value>The enum value.</value>
  public ItemCategory EnumValue {
    get {
      return this.enumValue;
    }

    private set {
      this.enumValue = value;
    }
  }

  /// <summary>
  /// Gets the section, which category the item belongs.
  /// </summary>
  /// <value>The section.</value>
  public ReportSection Section {
    get {
      // Places this item in the basic information group of the result list and report.
      return ReportSection.BasicInfo;
    }
  }

  /// <summary>
  /// Gets the string value.
  /// </summary>
  /// <value>The string value.</value>
  public string StringValue {
    get {
      return this.stringValue;
    }

    private set {
      this.stringValue = value;
    }
  }

  /// <summary>
  /// Gets the result.
  /// </summary>
  /// <value>The result.</value>
  public ResultGrade Result {
    get {
      return this.resultValue;
    }

    private set {
      this.resultValue = value;
    }
  }
  #endregion
}
