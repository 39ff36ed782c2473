/*
 * Builds one validator for the LIUIP given first and prints for each following LIUID whether it is
 * accepted or refused; with fewer than two arguments it prints the usage and exits with 2,
 * otherwise with 0.
 */
using System;
using Welvalia.Identity;

namespace Identity
{
    /// <summary>
    /// Checks LIUIDs against a LIUIP: Identity.exe LIUIP LIUID [LIUID ...]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Identity.exe LIUIP LIUID [LIUID ...]");
                return 2;
            }

            var validatorFactory = new LiuipValidatorFactory(new FixedLiuidDefintionProvider());
            var isValid = validatorFactory.GetLiuidValidator(args[0]);
            for (var i = 1; i < args.Length; i++)
            {
                Console.WriteLine($"{args[i]} against {args[0]}: {(isValid(args[i]) ? "accepted" : "refused")}");
            }

            return 0;
        }
    }
}
