using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace GarraRio.Wpf.Controls;

/// <summary>   A probe auto setup popup. </summary>
internal sealed class ProbeAutoSetupPopup : Grid, global::System.Windows.Markup.IComponentConnector
{
    private bool _contentLoaded;

    /// <summary>   Options for controlling the channel probe. </summary>
    public ChannelProbeOptionViewModel ChannelProbeOptionDataContext
    {
        get => (ChannelProbeOptionViewModel)GetValue(ChannelProbeOptionDataContextProperty);

        set => SetValue(ChannelProbeOptionDataContextProperty, value);
    }

    /// <summary>   The channel probe option data context property. </summary>
    public static readonly DependencyProperty ChannelProbeOptionDataContextProperty;

    static ProbeAutoSetupPopup()
    {
        ParameterExpression parameter = System.Linq.Expressions.Expression.Parameter(typeof(ProbeAutoSetupPopup), "parameter after named");
        ChannelProbeOptionDataContextProperty = DependencyProperty.Register(System.Linq.Expressions.Expression.Lambda<Func<ProbeAutoSetupPopup, object>>(System.Linq.Expressions.Expression.Property(parameter, typeof(ProbeAutoSetupPopup).GetMethod("get_ChannelProbeOptionDataContext", new Type[0])), new ParameterExpression[1]
        {
            parameter
        }).GetPropertyNameFromTypedExpression(), typeof(ChannelProbeOptionViewModel), typeof(ProbeAutoSetupPopup));
    }

    /// Initializes a new instance of the GarraRio.Wpf.Controls.ProbeAutoSetupPopup class.
    public ProbeAutoSetupPopup()
    {
        InitializeComponent();
    }

    /// <summary>   Initializes the component. </summary>
    [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }

        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("/GarraRio;component/Controls/ProbeAutoSetupPopup.xaml", UriKind.Relative));
    }

    /// <summary>   Creates a delegate bound to this instance. </summary>
    ///
    /// <param name="type">     The type. </param>
    /// <param name="method">   The method. </param>
    ///
    /// <returns>   A Delegate. </returns>
    [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
    internal Delegate CreateEventDelegate(Type type, string method)
    {
        return Delegate.CreateDelegate(type, this, method);
    }

    /// <summary>   Connects. </summary>
    ///
    /// <param name="connectionId"> Identifier for the connection. </param>
    /// <param name="target">       Target for the. </param>
    [GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        _contentLoaded = true;
    }
}
