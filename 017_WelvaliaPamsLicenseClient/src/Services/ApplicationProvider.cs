/*
 * Resolves a path of application names, such as ["A","B"], against a license file's application
 * tree. The first name is matched among the top-level applications, and each later name among the
 * dependencies of the previous match. The two GetApplicationRecursive overloads alternate between
 * unwrapping a Dependencies node, which may be null, and searching its application list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalia.Pams.License.Client.Services.Contracts;
using JetBrains.Annotations;

namespace Welvalia.Pams.License.Client.Services
{
	public class ApplicationProvider : IApplicationProvider
	{
		public Application GetApplication(ILicenseFile licenseFile, string[] application)
		{
			// An empty path is rejected here because the recursion reads applicationName[0] before
			// any other check.
			if (application.Length == 0)
				throw new NotSupportedException("At least one application name is needed!");

			return GetApplicationRecursive(licenseFile.Applications, application);
		}

		private Application GetApplicationRecursive([CanBeNull] Dependencies dependencies, string[] applicationName, int index = 0)
        {
	        return dependencies != null ? GetApplicationRecursive(dependencies.Applications, applicationName, index) : null;
        }

        private Application GetApplicationRecursive(IEnumerable<Application> applications, string[] applicationName, int index = 0)
		{
			var currentAppName = applicationName[index];
			var application = FindApplication(applications, currentAppName);
			// Stops at the last name or at the first miss, so for ["A","B"] with no top-level "A"
			// the result is null and "B" is never searched.
			if (index == applicationName.Length - 1 || application == null)
			{
				return application;
			}

			return GetApplicationRecursive(application.Dependencies, applicationName, index + 1);
		}

		private static Application FindApplication(IEnumerable<Application> applications, string currentAppName)
		{
			// The name match is exact and case-sensitive, and if names are duplicated the first
			// one in list order wins.
			return applications.FirstOrDefault(app => app.Name == currentAppName);
		}
	}
}
