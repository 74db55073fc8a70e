// Stand-in for WindowsDeviceIdBuilder of the DeviceId.Windows package, which no registry here
// serves. Windows hardware identifiers are a device this stand-in does not reach: each step only
// hands the builder on.
namespace DeviceId;

public sealed class WindowsDeviceIdBuilder
{
    public WindowsDeviceIdBuilder AddSystemUuid() => this;

    public WindowsDeviceIdBuilder AddProcessorId() => this;

    public WindowsDeviceIdBuilder AddMotherboardSerialNumber() => this;

    public WindowsDeviceIdBuilder AddMachineGuid() => this;
}
