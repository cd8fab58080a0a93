/*
 * Declares two internal enums: nine positions on a three-by-three grid for an imprint, and license
 * levels numbered from None at 0 up to 12.
 */
namespace GALRANIA.Common
{
    internal enum ImprintLocation
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    };

    internal enum CbLicenseLevel
    {
        None = 0,
        Eval = 1,
        A = 2,
        B = 3,
        C = 4,
        D = 5,
        E = 6,
        F = 7,
        G = 8,
        H = 9,
        I = 10,
        J = 11,
        K = 12,
    }
}
