/*
 * Carries a changed default parameter and its new value to handlers.
 */
using System;

namespace QAVIS
{
	public class DefaultsChangedEventArg
	{
		public DefaultParameter parameter;
		public Object pvalue;
		public DefaultsChangedEventArg(DefaultParameter p, Object v)
		{
			this.parameter = p;
			this.pvalue = v;
		}
	}	
}
