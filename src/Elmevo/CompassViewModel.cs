/*
 * Publishes the device's compass heading for data binding. StartCommand subscribes to reading
 * changes and starts the sensor at UI speed, each reading writes Heading (which raises a change
 * notification), and StopCommand unsubscribes and stops the sensor. Both commands check
 * IsMonitoring first, so a repeated start or stop changes nothing.
 */
using Elmevo.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.ApplicationModel;

namespace Elmevo;

public class CompassViewModel : BaseViewModel
{
    private string headingDisplay;
    public string HeadingDisplay
    {
        get => headingDisplay;
        set
        {
            headingDisplay = value;
            this.RaisePropertyChanged("HeadingDisplay");
        }
    }

    private double heading;
    public double Heading
    {
        get => heading;
        set
        {
            heading = value;
            this.RaisePropertyChanged("Heading");
        }
    }

    public Command StopCommand { get; }
    void Stop()
    {
        if (!Compass.IsMonitoring)
            return;

        Compass.ReadingChanged -= Compass_ReadingChanged;
        Compass.Stop();
    }

    public Command StartCommand { get; }
    void Start()
    {
        try
        {
            // Returning early keeps a second Start from adding the handler twice.
            if (Compass.IsMonitoring)
                return;

            Compass.ReadingChanged += Compass_ReadingChanged;
            // On a device without a compass this throws FeatureNotSupportedException; the empty
            // catch below turns the command into a no-op.
            Compass.Start(SensorSpeed.UI);
        }
        catch (FeatureNotSupportedException)
        {
        }
    }

    public CompassViewModel()
    {
        StopCommand = new Command(Stop);
        StartCommand = new Command(Start);
    }

    void Compass_ReadingChanged(object sender, CompassChangedEventArgs e)
    {
        Heading = e.Reading.HeadingMagneticNorth;
    }
}
