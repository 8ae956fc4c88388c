/*
 * Declares managed views of COM interfaces for a second monitoring component of the same shape:
 * IDeviceCollection enumerates devices described by IDevice, one can be passed to
 * IMonitoring.Connect, and managed handlers receive callbacks through the OnPacketDown event. Its
 * GUIDs differ from those of the same-named hhdspmcLib types, so the runtime never treats the two
 * sets as equivalent despite matching names.
 */
namespace hhdusbmcLib {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("CCDD590B-F642-4CAB-B997-8181AA3A5060")]
    [ComImport()]
    [TypeIdentifier()]
    public interface IMonitoring {
        
        /// <summary>
        /// Unlike the hhdspmcLib Connect, pDevice is required here; bHighPrecision defaults to
        /// false through DefaultParameterValue, and bHeadersOnly is an optional VARIANT, so
        /// omitting it sends Type.Missing rather than a bool.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Connect([In()] [MarshalAs(UnmanagedType.Struct)] object pDevice, [In()] [Optional()] [DefaultParameterValue(false)] bool bHighPrecision, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object bHeadersOnly);
        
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
    /// Dispatch-only callback interface; the COM side invokes OnPacketDown through IDispatch by
    /// DispId 2, so that id must stay matched.
    /// </summary>
    [Guid("E9994183-1E72-4D92-A87D-B6B8AF0B04F2")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier()]
    public interface _IMonitoringEvents {
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPacketDown([In()] DateTime time, [In()] System.Array array);
    }
    
    [Guid("CED84887-35C2-484A-A53E-DB92AE77EB8F")]
    [ComImport()]
    [TypeIdentifier()]
    public interface _IUsbMonitorEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnChange();
    }
    
    /// <summary>
    /// Exposes OnPacketDown as a .NET event for += and -=; the delegate below must keep exactly the
    /// parameters of _IMonitoringEvents.OnPacketDown.
    /// </summary>
    [ComEventInterface(typeof(_IMonitoringEvents), typeof(_IMonitoringEvents))]
    [TypeIdentifier("785e6d70-c1b3-44ac-af79-f99333dc0527", "hhdusbmcLib._IMonitoringEvents_Event")]
    public interface _IMonitoringEvents_Event {
        
        event _IMonitoringEvents_OnPacketDownEventHandler OnPacketDown;
    }
    [TypeIdentifier("785e6d70-c1b3-44ac-af79-f99333dc0527", "hhdusbmcLib._IMonitoringEvents_OnPacketDownEventHandler")]
    public delegate void _IMonitoringEvents_OnPacketDownEventHandler([In()] DateTime time, [In()] System.Array array);
    
    /// <summary>
    /// Read-only device description whose default member is Name through DispId 0; all properties
    /// are getters, so nothing is written back through this interface.
    /// </summary>
    [Guid("4FBB3D6C-DCFE-4903-A712-0ACE7AA218FA")]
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
        string Manufacturer { 
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(3)]
        string Location { 
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(4)]
        string Key { 
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(5)]
        bool Present { 
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
    
    /// <summary>
    /// Devices are reached by foreach: the custom marshaler turns the IEnumVARIANT returned for
    /// DispId -4 into an IEnumerator.
    /// </summary>
    [Guid("4D6261ED-CFFE-4C00-BEEE-8275177D9C90")]
    [ComImport()]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface IDeviceCollection : System.Collections.IEnumerable {
        
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
    }
}
