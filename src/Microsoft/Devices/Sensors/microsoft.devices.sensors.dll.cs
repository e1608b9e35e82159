/*
 * Sensor reading contract exposing only a read-only DateTimeOffset timestamp.
 */
using System;
using System.Runtime.ExceptionServices;
using System.CodeDom.Compiler;
namespace Microsoft.Devices.Sensors
{
    public interface ISensorReading
    {
        System.DateTimeOffset Timestamp { get;}
    }
}
