/*
 * Wraps a DirectShow device moniker as two strings: DisplayName holds the device's friendly name,
 * and Moniker holds the moniker's display name, which can be parsed back into a moniker. One
 * constructor starts from such a string, parsing it with MkParseDisplayName and reading
 * FriendlyName from the moniker's property bag. The other reads both values from an IMoniker it is
 * given. CompareTo orders devices by friendly name, and BindMonikerToObject turns a stored Moniker
 * string into an IBaseFilter object.
 */
using Telrorix.MPlayer.Engine.DShow.Core;
using App.Native;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace App.Devices
{
    /// <summary>
    /// 滤镜设备
    /// </summary>
    internal class DeviceMoniker : IComparable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bindName">绑定名称，格式为：@device:cm:{33D9A761-90C8-11D0-BD43-00A0C911CE86}\Video Renderer</param>
        public DeviceMoniker(string bindName)
        {
            // If the bind context, the parse or the property-bag read fails, this is an empty
            // string, while Moniker keeps the input string unchecked.
            DisplayName = GetNameFromBindName(bindName);
            Moniker = bindName;
        }

        internal DeviceMoniker(IMoniker mon)
        {
            DisplayName = GetFriendlyName(mon);
            Moniker = GetMonikerDisplayName(mon);
        }

        #region IComparable 成员//传回 小于零表示此实例排在右值之前，零表示两值位置相同，大於零表示此实例排在右值之后

        /// <summary>
        /// 按名称比较两个设备
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // An argument that is not a DeviceMoniker throws InvalidCastException; a null argument
            // casts to null and returns 1, so null sorts before every device.
            DeviceMoniker wdr = (DeviceMoniker)obj;

            if (wdr == null)
            {
                return (1);
            }

            // Both constructors store strings, so these casts hold; the comparison uses the
            // current culture.
            return (((string)DisplayName).CompareTo((string)wdr.DisplayName));
        }

        #endregion

        internal static object BindMonikerToObject(object m_Source)
        {
            object capObject = null;
            IBindCtx pBindCtx = null;
            IMoniker pMoniker = null;

            int n = 0;

            // Failures here and in the parse return null instead of throwing, so callers must
            // check the result.
            if (NativeMethods.CreateBindCtx(0, out pBindCtx) != 0)
            {
                return (capObject);
            }

            if (NativeMethods.MkParseDisplayName(pBindCtx, (string)m_Source, ref n, out pMoniker) == 0)
            {
                Guid iid = typeof(IBaseFilter).GUID;
                try
                {
                    // Asks for the IBaseFilter interface; the returned object is not released here
                    // and belongs to the caller.
                    pMoniker.BindToObject(null, null, ref iid, out capObject);
                }
                catch
                {
                    // A failed bind releases both before the exception goes on.
                    Marshal.ReleaseComObject(pMoniker);
                    Marshal.ReleaseComObject(pBindCtx);
                    throw;
                }
                Marshal.ReleaseComObject(pMoniker);
            }

            Marshal.ReleaseComObject(pBindCtx);

            return (capObject);
        }

        string GetMonikerDisplayName(IMoniker mon)
        {
            string strRet;
            mon.GetDisplayName(null, null, out strRet);
            return (strRet);
        }

        string GetFriendlyName(IMoniker m_Moniker)
        {
            object o = null;
            IPropertyBag b = null;

            try
            {
                Guid propBagId = typeof(IPropertyBag).GUID;
                m_Moniker.BindToStorage(null, null, ref propBagId, out o);

                b = (IPropertyBag)o;

                object friendlyName = "";

                // A nonzero HRESULT becomes an exception that the catch below turns into an empty
                // name.
                int hr = b.Read("FriendlyName", ref friendlyName, IntPtr.Zero);
                if (hr != 0)
                {
                    Marshal.ThrowExceptionForHR(hr);
                }

                string ret = (string)friendlyName;
                if (ret == null || ret.Length < 1)
                {
                    throw new ApplicationException();
                }

                return (ret);
            }
            catch (Exception)
            {
                return ("");
            }
            finally
            {
                b = null;
                if (o != null)
                {
                    // b and o refer to the same object, so one release covers both.
                    Marshal.ReleaseComObject(o);
                    o = null;
                }
            }
        }

        string GetNameFromBindName(string bindName)
        {
            IBindCtx pBindCtx = null;
            IMoniker pMoniker = null;
            string ret = "";

            int n = 0;

            if (NativeMethods.CreateBindCtx(0, out pBindCtx) != 0)
            {
                return (ret);
            }

            if (NativeMethods.MkParseDisplayName(pBindCtx, bindName, ref n, out pMoniker) == 0)
            {
                // The parsed moniker is used only for this lookup and is released right after.
                ret = GetFriendlyName(pMoniker);
                Marshal.ReleaseComObject(pMoniker);
                pMoniker = null;
            }

            Marshal.ReleaseComObject(pBindCtx);
            pBindCtx = null;

            return (ret);
        }

        /// <summary>
        /// Typed as object, so callers must cast to string.
        /// </summary>
        public readonly object DisplayName;
        public readonly object Moniker;
    }
}
