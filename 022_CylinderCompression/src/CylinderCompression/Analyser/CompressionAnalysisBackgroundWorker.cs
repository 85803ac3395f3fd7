/*
 * Runs the compression analysis on a background thread. DoWork casts the argument to
 * CompressionTestArguments, builds a CompressionTestResult from it and lets
 * CompressionTestAnalyser.Analyze fill that result by reference. Exceptions are caught and
 * collected in Errors instead of failing the worker. The worker itself is returned as the DoWork
 * result, so a completion handler can read Result and Errors together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using BrivaVik.Signals;

using MelnoZa.Common.Controls;

namespace CylinderCompression.Analyser
{
    public class CompressionAnalysisBackgroundWorker : BackgroundWorker
    {
        #region Constructor

        public CompressionAnalysisBackgroundWorker()
            : base()
        {
            this.DoWork += new DoWorkEventHandler(CompressionAnalysisBackgroundWorker_DoWork);
            this.Errors = new List<Exception>();
        }

        #endregion

        #region Properties

        public List<Exception> Errors
        {
            get
            {
                return _errors;
            }
            private set
            {
                _errors = value;
            }
        }

        public CompressionTestResult Result
        {
            get
            {
                return _result;
            }
        }

        #endregion

        #region Event handlers

        private void CompressionAnalysisBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Set first so the worker is still the result when analysis throws.
            e.Result = this;
            CompressionTestArguments parameters = e.Argument as CompressionTestArguments;
            _result = new CompressionTestResult(parameters);
            var analyser = new CompressionTestAnalyser();
            try
            {
                // Passed by ref so Analyze may replace the object; Result returns whatever it
                // leaves in _result.
                CompressionTestAnalyser.Analyze(parameters, ref _result);
            }
            catch (Exception ex)
            {
                // Caught exceptions, user errors included, end up only in this list, so callers
                // must check it after completion.
                Errors.Add(ex);
                if (ex is MelnoZa.Common.UserException)
                {
                    // Messages likely due to user error, no need to write to log file
                }
            }
        }

        #endregion

        #region Private Data Members

        List<Exception> _errors;
        CompressionTestResult _result;

        #endregion
    }
}
