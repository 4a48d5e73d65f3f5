/*
 * Database record identity: a Guid and a version number, both settable.
 */
using System;

namespace Jalvorix.Studio {
	
	public interface IDatabaseType {
		Guid Guid { get; set; }
		int Version { get; set; }
	}
}
