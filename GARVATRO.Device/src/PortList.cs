/*
 * Keeps one shared list of PivotObject entries: each find method returns the index of the entry
 * matching a serial port, Bluetooth address or ANT device number, or appends a new entry and
 * returns its index. Callers then reach the object through getItem with that index.
 */
using System;
using System.Collections.Generic;

namespace GARVATRO.Device
{
    /// <summary>
    /// The port objects the connections share: one per serial port, Bluetooth address or ANT+
    /// device number. Port 0 and address 0 always get a new, unopened object.
    /// </summary>
    internal class PortList
    {
        private static PortList instance;

        public List<PivotObject> list = new List<PivotObject>();

        /// <summary>
        /// Creates the list on the first call; every later call returns that same list.
        /// </summary>
        public static PortList getInstance()
        {
            if (instance == null)
            {
                instance = new PortList();
            }
            return instance;
        }

        public PivotObject getItem(int index)
        {
            return list[index];
        }

        private int add()
        {
            list.Add(new PivotObject());
            // Index of the entry just appended, e.g. 3 when the list held three entries before.
            return list.Count - 1;
        }

        public int findCreatePortIndex(int port)
        {
            if (port > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Only plain serial entries match, so a Bluetooth, Bluetooth Smart or ANT
                    // entry with the same port number is skipped and a new entry is added.
                    if ((list[i].iSollPort() == port) && !list[i].isBluetoothDevice() && !list[i].isBluetoothSmartDevice() && !list[i].isANTDevice())
                        return i;
                }
            }
            return add();
        }

        public int findCreatePortIndexBT(long btAddr)
        {
            if (btAddr > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Classic Bluetooth and Bluetooth Smart entries are matched by address alike.
                    if ((list[i].BluetoothAddress() == btAddr) && (list[i].isBluetoothDevice() || list[i].isBluetoothSmartDevice()))
                        return i;
                }
            }
            return add();
        }

        public int findCreatePortIndexANT(ushort deviceNumber)
        {
            // Unlike the port and address lookups, there is no check for zero, so device number 0
            // can match an existing ANT entry.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].isANTDevice() && (list[i].ANTDeviceNumber() == deviceNumber))
                    return i;
            }
            return add();
        }
    }
}
