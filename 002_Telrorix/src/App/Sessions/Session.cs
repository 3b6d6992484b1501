/*
 * Holds a session's Guid id, title and label in private fields. Each field is read and written
 * only through a paired get and set method, and the setters store values without any checks.
 */
namespace App.Sessions
{
    internal class Session
    {
        /// <summary>
        /// The id is Guid.Empty until SetId is called. The attribute hides this field from debugger
        /// variable windows.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Guid id;

        /// <summary>
        /// The title and label start as null, and the setters accept any string, including null or
        /// empty.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string title;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string label;

        /// <summary>
        /// NoInlining keeps each accessor a real call that the JIT does not fold into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Guid GetId()
        {
            return this.id;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetId(System.Guid e)
        {
            this.id = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTitle()
        {
            return this.title;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetTitle(string e)
        {
            this.title = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLabel()
        {
            return this.label;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLabel(string e)
        {
            this.label = e;
        }
    }
}
