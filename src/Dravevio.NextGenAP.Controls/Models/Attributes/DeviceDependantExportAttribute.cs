/*
 * A MEF inherited-export attribute that also carries the device names an export applies to; a
 * class may carry several of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Dravevio.NextGenAP.Controls.Models.Attributes
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class DeviceDependantExportAttribute : InheritedExportAttribute
	{
		private string[] _supportedDevices;

		public IEnumerable<string> SupportedDevices { get { return _supportedDevices; } }

		public DeviceDependantExportAttribute(params string[] supportedDevices)
		{
			// The params array is kept as passed, so calling with no names yields an empty list.
			_supportedDevices = supportedDevices;
		}
	}
}
