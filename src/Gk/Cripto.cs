/*
 * Flag enums for crypto capabilities, key requests, result codes and encodings; combined members
 * are bitwise ORs of single flags, e.g. KEY_REQUEST.ALL is 0xF0000000.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace Gk
{
	[Flags]
	public enum CAPS : uint {
		TAKESHI_ENC=0x80000000,
		TAKESHI_DEC=0x40000000,
		IGARASHI   =0x20000000,
		CAPS_COPY  =1,
		REFERENCE  =2,
		HAVE_IV    =4,
	}

	[Flags]
	public enum KEY_REQUEST : uint {
		TAKESHI_ENC=0x80000000,
		TAKESHI_DEC=0x40000000,
		TAKESHI    =TAKESHI_ENC|TAKESHI_DEC,
		IGARASHI   =0x20000000,
		TAKEDA     =0x10000000,
		ALL        =TAKESHI|IGARASHI|TAKEDA,
	}

	[Flags]
	public enum CryptoResult : uint {
		OK                  = 0,
		
		/// <summary>
		/// Every failure code keeps the 0x80000000 bit, so testing that bit detects any failure
		/// while OK stays 0.
		/// </summary>
		FAILED            = 0x80000000,
		ALLOC_FAILED      = 0x80000001,
		INVALID_KEY       = 0x80000002,
		INVALID_KEY_LENGTH = 0x80000004,
		INVALID_DATA_LENGTH = 0x80000008,
		INVALID_ENCODE    = 0x80000010,
		INVALID_IV      = 0x80000020,
		IV_NOT_SET      = 0x80000040,		
	}

	[Flags]
	public enum ENCODE : uint {
		TAKESHI     = 0x01000000,
		/// <summary>
		/// Each CBC variant adds the top bit to its base, e.g. TAKESHI 0x01000000 becomes
		/// 0x81000000.
		/// </summary>
		TAKESHI_CBC = TAKESHI|0x80000000,
		IGARASHI    = 0x02000000,
		IGARASHI_CBC = IGARASHI|0x80000000,
		TAKEDA     = 0x40000000,
		TAKEDA_CBC = TAKEDA|0x80000000,
		INVALID     = 0x00000001,
	}
}
