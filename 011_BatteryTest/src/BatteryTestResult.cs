using BatteryTest.Properties;

/// <summary>
/// Result of the adapter output check.
/// </summary>
public partial class BatteryTestResult : ResultBase, IResultRated, IResultComment, IResultSection, IResultItem {
  /// <summary>
  /// Initializes a new instance of the <see cref="BatteryTestResult"/> class.
  /// </summary>
  public BatteryTestResult() {
    // Starts flagged as an error so that an item whose Run never finishes grading is listed
    // without a value, comment or grade icon.
    this.Error = true;
  }

  #region IResultComment Members

  /// <summary>
  /// Gets the comment.
  /// </summary>
  /// <value>The comment.</value>
  public string Comment {
    get {
      return this.commentText;
    }

    private set {
      this.commentText = value;
    }
  }
  #endregion


  /// <summary>
  /// Runs the step on the specified analyser.
  /// </summary>
  /// <param name="analyser">The analyser.</param>
  public void Run(AnalysisWorker analyser) {
    // An empty LEDs result leaves every value unset and Error still true, so the list row shows
    // only the description.
    if (analyser.LedsResult.IsEmpty) {
      return;
    }

    // The branches are checked in order, so a status code below 50 fails before the current is
    // ever looked at; 50 up to 79 warns.
    if (analyser.LedsResult.StatusCode < 50) {
      this.EnumValue = ResultCategory.Bad;
      this.Result = ResultGrade.Fail;
      this.StringValue = Resources.AdapterPlugAcNotExist;
      this.Comment = Resources.AdapterPlugAcNotExistComment;
    } else if (analyser.LedsResult.StatusCode < 80) {
      this.EnumValue = ResultCategory.Caution;
      this.Result = ResultGrade.Warning;
      this.StringValue = Resources.AdapterOutputIndefinite;
      this.Comment = Resources.AdapterOutputIndefiniteComment;
    } else if (analyser.BatteryCurrent.Value < 80) {
      this.EnumValue = ResultCategory.Caution;
      this.Result = ResultGrade.Warning;
      this.StringValue = Resources.AdapterOutputIndefinite;
      this.Comment = Resources.AdapterOutputIndefiniteComment;
    } else {
      // Passes only when the status code is at least 80 and the battery current is at least 80.
      this.EnumValue = ResultCategory.Good;
      this.Result = ResultGrade.Pass;
      this.StringValue = Resources.AdapterOutputNormal;
      this.Comment = Resources.AdapterOutputNormalComment;
    }

    // Cleared only after one of the four branches has set the category, grade, value and comment,
    // so readers never see a half-graded item.
    this.Error = false;
  }

  #region IResultSection Members

  /// <summary>
  /// Gets a value indicating whether this <see cref="BatteryTestResult"/> is error.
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
      return Resources.AdapterTesting;
    }
  }

  /// <summary>
  /// Gets the enum value.
  /// </summary>
  /// <value>The enum value.</value>
  public ResultCategory EnumValue {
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
      // Places this item in the extra information group of the result list and report.
      return ReportSection.ExtraInfo;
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
