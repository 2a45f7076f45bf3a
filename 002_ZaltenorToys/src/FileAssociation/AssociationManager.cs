/*
 * Forwards file-association checks and writes to an InstallerFileAssociation so that they never
 * throw to the caller. Any exception is passed to Tracer.TraceException and then swallowed.
 */
using System;

namespace Zaltenor.Toys.FileAssociation
{
    /// <summary>Internal use only.</summary>
    ///
    public class AssociationManager : IFileAssociation
    {
        /// <summary>
        /// Created once per manager in the constructor and shared by both methods.
        /// </summary>
        IFileAssociation _control_fa;

        #region Constructors

        public AssociationManager()
        {
            _control_fa = new InstallerFileAssociation();
        }
        #endregion Constructors

        #region Methods

        public bool IsAssociated(string progid, string extension)
        {
            bool res = false;
            try
            {
                return _control_fa.IsAssociated(progid, extension);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, false);
            }
            // Reached only when the forwarded call threw, so a failed check reads as not
            // associated.
            return res;
        }
        
        public void SetAssociation(string progid, string extension)
        {
            try
            {
                _control_fa.SetAssociation(progid, extension);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, false);
            }
        }
        #endregion Methods
    }
}
