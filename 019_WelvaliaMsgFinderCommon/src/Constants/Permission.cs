namespace Welvalia.MsgFinder.Common.Constants {
	/// <summary>
	/// Members have no explicit values, so inserting or reordering changes their numbers; add new
	/// ones at the end.
	/// </summary>
	public enum Permission {
		/// Users will be able to search for and view message types
		SearchMessages,

		/// Users will be able to create, edit and delete message types and their translations
		ModifyMessages,

		/// Users will be able to view tips (if also having tip type permissions)
		ViewTips,

		/// Users will be able to view level 1 tip types
		ViewTipTypesLevel1,

		/// Users will be able to view level 2 tip types
		ViewTipTypesLevel2,

		/// Users will be able to view level 3 tip types
		ViewTipTypesLevel3,

		/// Users will be able to search for tips
		SearchTips,

		/// Users will be able to create, edit and delete tips and their translations
		ModifyTips,

		/// Users will be permitted to perform imports
		PerformImports,

		/// Even when lacking the permission to modify tips,
		/// users will be permitted to import them if they do not exist yet
		ImportNewTips,

		/// Users will be permitted to perform exports
		PerformExports,

		/// Users will be permitted to modify export templates
		ModifyExportTemplates,

		/// Users will be permitted to view, create, edit and delete all settings, users and roles in the admin area
		Administrate,

		/// <summary>
		/// Permission to delete entities.
		/// </summary>
		DeleteEntities,

		/// <summary>
		/// Permission for bulk operations.
		/// </summary>
		PerformBulkOperations,
	}
}
