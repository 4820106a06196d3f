using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Updater.CoreModule.Services
{
    /// <summary>
    /// Serial port wrapper
    /// </summary>
    /// <remarks>
    /// This class abstracts the serial port from the rest of the system.  This is so we may
    /// mock out the serial port for easier testing.
    /// </remarks>
    public interface ISerialPortWrapper
    {
        /// <summary>
        /// Load the comm ports from the device
        /// </summary>
        /// <returns>Comm Port list</returns>
        List<string> LoadCommPorts();

        /// <summary>
        /// This is a plain EventHandler with no data payload, so a subscriber has to fetch incoming
        /// bytes itself through BytesToRead and Read.
        /// </summary>
        event EventHandler DataReceivedHandler;

        /// <summary>
        /// Open the serial port
        /// </summary>
        void Open(string comPort, int baud, Parity parity, int dataBits, StopBits stopBits, int readTimeout, int writeTimeout, bool enableRTS, bool enableDTR);

        /// <summary>
        /// Write a string to the port
        /// </summary>
        /// <param name="message">to write</param>
        void Write(string message);

        /// <summary>
        /// Write a single byte of data to the port
        /// </summary>
        /// <param name="theByte">to write</param>
        void Write(byte theByte);

        /// <summary>
        /// Write an array of bytes from previous buffer
        /// </summary>
        /// <param name="theBytes">bytes to write</param>
        void Write(byte[] theBytes);

        /// <summary>
        /// Write an array of bytes from previous buffer
        /// </summary>
        /// <param name="buffer">to read the data from</param>
        /// <param name="offset">offset for new data</param>
        /// <param name="count">number of bytes</param>
        void Write(byte[] buffer, int offset, int count);

        /// <summary>
        /// Close the serial port
        /// </summary>
        void Close();

        /// <summary>
        /// Read Bytes from the serial port connection
        /// </summary>
        /// <param name="buffer">the buffer to copy data into</param>
        /// <param name="offset">the starting point in the buffer</param>
        /// <param name="count">the number of bytes to read</param>
        /// <returns>The number of bytes read</returns>
        int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// How many bytes are in the buffer
        /// </summary>
        /// <returns>Number of available bytes</returns>
        int BytesToRead();
    }
}
