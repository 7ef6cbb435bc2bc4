/* Replacement for the maker's VsMath.dll / VSMath.dll (one library, two names): least-squares fits
 * (001 Interop/VsMath.cs) and descriptive statistics (006 VsmStatisticsS.cs).
 * Coefficients ascend, as Stage/BiquadraticFunction.cs evaluates them: polynomial types give
 * y = A + Bx + Cx^2 + Dx^3 + Ex^4 (linear 1st .. biquadratic 4th degree), power y = A*x^B,
 * exponent y = A*e^(Bx), log y = A + B*ln(x). Variance is the population variance (sum / n). */
#include <math.h>
#include <string.h>

typedef struct { double X, Y; } VsPointD;
typedef struct { double A, B, C, D, E; } VsmCoefficient;
#pragma pack(push, 1)
typedef struct { double Min, Max, Total, Average, Variance, StandardDeviation; } VsmStatistics;
#pragma pack(pop)

enum { Linear, Quadratic, Cubic, Biquadratic, Power, Exponent, Log };

int VsmCalcApproxEquation(int type, const VsPointD *p, int n, VsmCoefficient *c)
{
    int d = type <= Biquadratic ? type + 1 : 1, m = d + 1;
    double M[5][6] = { { 0 } }, r[5], s = 0, big = 0, *o = &c->A;
    memset(c, 0, sizeof *c);
    if (type < Linear || type > Log || n < m) return 0;
    for (int k = 0; k < n; k++) s = fmax(s, fabs(type == Power || type == Log ? log(p[k].X) : p[k].X));
    if (!(s > 0)) s = 1;
    /* Normal equations on x/s (scaled for conditioning), in the transformed variables. */
    for (int k = 0; k < n; k++) {
        double x = p[k].X, y = p[k].Y, xi = 1;
        if (type == Power || type == Log) { if (x <= 0) return 0; x = log(x); }
        if (type == Power || type == Exponent) { if (y <= 0) return 0; y = log(y); }
        x /= s;
        for (int i = 0; i < m; i++, xi *= x) {
            double xj = xi;
            for (int j = 0; j < m; j++, xj *= x) M[i][j] += xj;
            M[i][m] += xi * y;
        }
    }
    for (int i = 0; i < m; i++) for (int j = 0; j < m; j++) big = fmax(big, fabs(M[i][j]));
    /* Gaussian elimination with partial pivoting. */
    for (int i = 0; i < m; i++) {
        int q = i;
        for (int k = i + 1; k < m; k++) if (fabs(M[k][i]) > fabs(M[q][i])) q = k;
        if (!(fabs(M[q][i]) > 1e-13 * big)) return 0;
        for (int j = 0; j <= m; j++) { double t = M[i][j]; M[i][j] = M[q][j]; M[q][j] = t; }
        for (int k = i + 1; k < m; k++)
            for (int j = m; j >= i; j--) M[k][j] -= M[k][i] / M[i][i] * M[i][j];
    }
    for (int i = m - 1; i >= 0; i--) {
        r[i] = M[i][m];
        for (int j = i + 1; j < m; j++) r[i] -= M[i][j] * r[j];
        r[i] /= M[i][i];
    }
    for (int i = 0; i < m; i++) o[i] = r[i] / pow(s, i);
    if (type == Power || type == Exponent) c->A = exp(c->A);
    return 1;
}

void VsmCalcStatisticsSD(const double *v, int n, VsmStatistics *st)
{
    double t = 0, q = 0;
    memset(st, 0, sizeof *st);
    if (n <= 0) return;
    st->Min = st->Max = v[0];
    for (int i = 0; i < n; i++) { st->Min = fmin(st->Min, v[i]); st->Max = fmax(st->Max, v[i]); t += v[i]; }
    st->Total = t; st->Average = t / n;
    for (int i = 0; i < n; i++) q += (v[i] - st->Average) * (v[i] - st->Average);
    st->Variance = q / n; st->StandardDeviation = sqrt(st->Variance);
}
