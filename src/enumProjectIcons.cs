/*
 * Icon kinds take values in declaration order from zero, so Property_event is 19; inserting a
 * member shifts every later value.
 */
using System;
namespace EP
{
	public enum enumProjectIcons
	{
		Events,
		Event,
		EventHasHandler,
		Methods,
		Method,
		MethodHasAction,
		Action,
		EventAction,
		Tasks,
		Task,
		Properties,
		Property,
		Project,
		PageTemplates,
		PageTemplate,
		Database,
		MultiPropDialog,
		MultiPropList,
		Property_Readonly,
		Property_event,
		Property_method,
        Property_performer,
        Property_performer_readOnly,
	}
}
