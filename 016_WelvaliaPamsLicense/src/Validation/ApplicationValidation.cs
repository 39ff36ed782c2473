namespace Welvalia.Pams.License.Validation
{
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;

    /// <summary>
    /// The rule named by <see cref="CustomValidationAttribute"/> on <see cref="Application"/>: an application is
    /// known by its name and its positive integer id.
    /// </summary>
    public static class ApplicationValidation
    {
        public static ValidationResult ValidateApplication(Application application, ValidationContext validationContext)
        {
            if (string.IsNullOrWhiteSpace(application?.Name))
            {
                return new ValidationResult("The application has no name.");
            }

            if (!ulong.TryParse(application.IdString, NumberStyles.None, CultureInfo.InvariantCulture, out var id) || id == 0)
            {
                return new ValidationResult($"The id of application '{application.Name}' is not a positive integer.");
            }

            return ValidationResult.Success;
        }
    }
}
