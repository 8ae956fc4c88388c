/*
 * Declares managed views of COM interfaces for a monitoring component, so callers can list
 * devices, read their properties, connect a monitor and receive its callbacks. An
 * IDeviceCollection yields devices through foreach or its indexer, a chosen device can be passed
 * to IMonitoring.Connect, and _IMonitoringEvents_Event lets managed handlers receive the
 * component's OnWrite callbacks. Each type carries the GUID the COM side uses, and TypeIdentifier
 * lets the runtime treat it as equivalent to any other type with that GUID.
 */
namespace hhdspmcLib {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// Read-only device description; DefaultMember Name matches DispId 0, so a late-bound caller
    /// that reads the object's default value gets Name.
    /// </summary>
    [Guid("724A78C9-BE68-47E9-A252-17EFABC354DE")]
    [ComImport()]
    [DefaultMember("Name")]
    [TypeIdentifier()]
    public interface IDevice {
        
        [DispId(0)]
        string Name { 
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(1)]
        string ConnectionString { 
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(2)]
        bool Present { 
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Marshaled as the underlying int of DeviceType, so a value outside the listed members
        /// still arrives unchanged, as an unnamed enum value.
        /// </summary>
        [DispId(3)]
        DeviceType Type { 
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(4)]
        string Port { 
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(6)]
        string OpenedBy { 
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
    
    [Guid("A820E710-F13D-4BEE-9774-20DC6909CC3D")]
    [ComImport()]
    [TypeIdentifier()]
    public interface IDeviceCollection : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is the standard new-enumerator id; the custom marshaler wraps the COM
        /// IEnumVARIANT as an IEnumerator, which is what lets foreach walk the collection.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// Index is marshaled as a VARIANT, so any value the COM side accepts may be passed; the
        /// device comes back as an interface pointer.
        /// </summary>
        [DispId(0)]
        Device this[[In()] [MarshalAs(UnmanagedType.Struct)] object Index] { 
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
    
    [Guid("D880AF8A-2E88-4D3C-9C06-9EC3DB87E2EF")]
    [ComImport()]
    [TypeIdentifier()]
    public interface IMonitoring {
        
        /// <summary>
        /// pDevice is an optional VARIANT; omitting it from C# sends Type.Missing, which COM
        /// receives as a missing parameter, and bVal defaults to false.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Connect([In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object pDevice, [In()] bool bVal = false);
        
        [DispId(3)]
        bool Connected { 
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect();
    }
    
    /// <summary>
    /// Dispatch-only callback interface: the COM side calls OnWrite through IDispatch by DispId 5,
    /// so that id, not the method order, must stay matched.
    /// </summary>
    [Guid("550987AF-776E-4181-939E-73263E1560E2")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier()]
    public interface _IMonitoringEvents {
        
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnWrite([In()] DateTime time, [In()] System.Array array);
    }
    
    [Guid("5D32AF2A-8030-44B6-A766-D4ACE641E307")]
    [ComImport()]
    [TypeIdentifier()]
    public interface _ISerialMonitorEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnChange();
    }
    
    /// <summary>
    /// Lets C# attach and detach handlers with += and -=; ComEventInterface names
    /// _IMonitoringEvents as both the source interface and the event provider.
    /// </summary>
    [ComEventInterface(typeof(_IMonitoringEvents), typeof(_IMonitoringEvents))]
    [TypeIdentifier("dd962786-3734-4be3-b375-5e6f3fd37e37", "hhdspmcLib._IMonitoringEvents_Event")]
    public interface _IMonitoringEvents_Event {
        
        event _IMonitoringEvents_OnWriteEventHandler OnWrite;
    }
    /// <summary>
    /// Parameters must stay identical to _IMonitoringEvents.OnWrite, because each callback is
    /// forwarded to this delegate.
    /// </summary>
    [TypeIdentifier("dd962786-3734-4be3-b375-5e6f3fd37e37", "hhdspmcLib._IMonitoringEvents_OnWriteEventHandler")]
    public delegate void _IMonitoringEvents_OnWriteEventHandler([In()] DateTime time, [In()] System.Array array);
    
    /// <summary>
    /// Holds the integers IDevice.Type returns; DEVICETYPE_BOTH equals DEVICETYPE_PORT |
    /// DEVICETYPE_MODEM (1 | 2 = 3), though the enum has no Flags attribute.
    /// </summary>
    [Guid("5AADBCCD-C22F-41AA-AA5F-1F3317BC4DA7")]
    [TypeIdentifier("dd962786-3734-4be3-b375-5e6f3fd37e37", "hhdspmcLib.DeviceType")]
    public enum DeviceType {
        DEVICETYPE_UNKNOWN = 0,
        DEVICETYPE_PORT = 1,
        DEVICETYPE_MODEM = 2,
        DEVICETYPE_BOTH = 3,
    }
}
