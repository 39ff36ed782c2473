/*
 * Pairs an action record with the delegate that runs it.
 */
using System;

namespace Welvalia.Sculi.Framework
{
	public class SculiExecutableAction
	{
		public TSculiActionRec Action;
		public ActionExecutableMethod Executable;
	}
}
