// Stand-in for PsychroLib: the package is not served here; the wet-bulb temperature the app uses is computed from the ASHRAE relations.
using System;

namespace PsychroLib
{
    public enum UnitSystem
    {
        SI
    }

    // ASHRAE Handbook - Fundamentals (2017), cap. 1: pressão de saturação (eq. 5 e 6), razão de umidade (eq. 20, 22, 33 e 35).
    public class Psychrometrics
    {
        const double ZeroCelsiusEmKelvin = 273.15;
        const double PontoTriploAgua = 0.01;     // °C: abaixo dele a saturação é sobre gelo
        const double PontoCongelamento = 0.0;    // °C: abaixo dele o bulbo úmido está coberto de gelo
        const double RazaoMassasMolares = 0.621945;
        const double RazaoUmidadeMinima = 1e-7;
        const double Tolerancia = 0.001;         // °C
        const int MaxIteracoes = 100;

        // O app usa só o SI (°C, Pa).
        public Psychrometrics(UnitSystem unitSystem)
        {
        }

        // Temperatura de bulbo úmido (°C) a partir da temperatura de bulbo seco (°C), umidade relativa [0, 1] e pressão (Pa).
        public double GetTWetBulbFromRelHum(double tDryBulb, double relHum, double pressure)
        {
            if (relHum < 0 || relHum > 1)
                throw new InvalidOperationException("Relative humidity is outside range [0, 1]");

            double pressaoVapor = relHum * SatVapPres(tDryBulb);
            double razaoUmidade = Math.Max(RazaoMassasMolares * pressaoVapor / (pressure - pressaoVapor), RazaoUmidadeMinima);
            return TWetBulbFromHumRatio(tDryBulb, razaoUmidade, pressure);
        }

        // Bissecção: o bulbo úmido fica entre o ponto de orvalho e o bulbo seco.
        static double TWetBulbFromHumRatio(double tDryBulb, double razaoUmidade, double pressure)
        {
            double sup = tDryBulb;
            double inf = TDewPoint(razaoUmidade * pressure / (RazaoMassasMolares + razaoUmidade));
            double tWetBulb = (inf + sup) / 2;
            int iteracoes = 0;
            while (sup - inf > Tolerancia)
            {
                if (HumRatioFromTWetBulb(tDryBulb, tWetBulb, pressure) > razaoUmidade)
                    sup = tWetBulb;
                else
                    inf = tWetBulb;
                tWetBulb = (inf + sup) / 2;
                if (++iteracoes > MaxIteracoes)
                    throw new InvalidOperationException("Convergence not reached in GetTWetBulbFromHumRatio. Stopping.");
            }
            return tWetBulb;
        }

        // Razão de umidade do ar cujo bulbo úmido é tWetBulb (eq. 33 sobre água, eq. 35 sobre gelo).
        static double HumRatioFromTWetBulb(double tDryBulb, double tWetBulb, double pressure)
        {
            double pws = SatVapPres(tWetBulb);
            double wsStar = Math.Max(RazaoMassasMolares * pws / (pressure - pws), RazaoUmidadeMinima);
            double w;
            if (tWetBulb >= PontoCongelamento)
                w = ((2501 - 2.326 * tWetBulb) * wsStar - 1.006 * (tDryBulb - tWetBulb)) / (2501 + 1.86 * tDryBulb - 4.186 * tWetBulb);
            else
                w = ((2830 - 0.24 * tWetBulb) * wsStar - 1.006 * (tDryBulb - tWetBulb)) / (2830 + 1.86 * tDryBulb - 2.1 * tWetBulb);
            return Math.Max(w, RazaoUmidadeMinima);
        }

        // Ponto de orvalho: a temperatura cuja pressão de saturação é a pressão de vapor (a pressão de saturação cresce com a temperatura).
        static double TDewPoint(double pressaoVapor)
        {
            double inf = -100, sup = 200;
            if (pressaoVapor < SatVapPres(inf) || pressaoVapor > SatVapPres(sup))
                throw new InvalidOperationException("Partial pressure of water vapor is outside range of validity of equations");
            while (sup - inf > Tolerancia / 10)
            {
                double meio = (inf + sup) / 2;
                if (SatVapPres(meio) > pressaoVapor)
                    sup = meio;
                else
                    inf = meio;
            }
            return (inf + sup) / 2;
        }

        // Pressão de vapor de saturação (Pa), Hyland e Wexler: eq. 5 sobre gelo, eq. 6 sobre água líquida.
        static double SatVapPres(double t)
        {
            if (t < -100 || t > 200)
                throw new InvalidOperationException("Dry bulb temperature is outside range [-100, 200]");
            double tk = t + ZeroCelsiusEmKelvin;
            double lnPws;
            if (t <= PontoTriploAgua)
                lnPws = -5.6745359E+03 / tk + 6.3925247 - 9.677843E-03 * tk + 6.2215701E-07 * tk * tk
                        + 2.0747825E-09 * Math.Pow(tk, 3) - 9.484024E-13 * Math.Pow(tk, 4) + 4.1635019 * Math.Log(tk);
            else
                lnPws = -5.8002206E+03 / tk + 1.3914993 - 4.8640239E-02 * tk + 4.1764768E-05 * tk * tk
                        - 1.4452093E-08 * Math.Pow(tk, 3) + 6.5459673 * Math.Log(tk);
            return Math.Exp(lnPws);
        }
    }
}
