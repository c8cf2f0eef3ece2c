/*
 * Subclasses Rfc2898DeriveBytes (PBKDF2 key derivation) and exposes the instance itself through
 * Item.
 */
using System;
using System.Security.Cryptography;

namespace Y3.Encryption
{
    public class RFC : Rfc2898DeriveBytes, IDisposable
    {
        private Rfc2898DeriveBytes item;

        /// <summary>
        /// With a salt size, the base class makes a random salt of that length; the next
        /// constructor takes given salt bytes instead.
        /// </summary>
        public RFC(string password, int saltsize, int iteration) : base(password, saltsize, iteration)
        {
            item = this;
        }
        public RFC(string password, byte[] stuff, int iteration) : base(password, stuff, iteration)
        {
            item = this;
        }
        public Rfc2898DeriveBytes Item
        {
            get
            {
                return item;
            }
        }

        /// <summary>
        /// Only clears the self-reference, after which Item returns null.
        /// </summary>
        public void Dispose()
        {
            if (item != null)
            {
                item = null;
            }
        }
    }


}
