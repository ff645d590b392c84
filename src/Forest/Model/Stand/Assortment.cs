namespace Forest.Model.Stand
{
    /// <summary>
    /// http://www.xamk.fi/julkaisut/teoksia/100302_MHakkila_istutusmetsien_korjuu061109.pdf sivu 113
    /// Määritellään käyttäen tavoitediametriä, koska
    /// harvennuksissa käytetyt puutavaralajit n. 80 vuoden ikään saakka
    /// p.561 jätkäleikkurivaatimukset täyttyvät kun energiapuu on 35d tai
    /// paperipuussa latvadiameetri >= 55mm
    /// </summary>
    public static class Assortment
    {
        public class Sortment
        {
            /// <summary>
            /// Paperipuu
            /// </summary>
            public double Pulpwood { get; set; }

            /// <summary>
            /// Kuitupuu kuorella
            /// </summary>
            public double Roundwood { get; set; }

            /// <summary>
            /// tukki >50
            /// </summary>
            public double Timber { get; set; }
        }

        /// <summary>
        /// G3M-puutavaralajibudjointi
        /// </summary>
        public static Sortment G3M(double dgvub, int minimumPulpwoodTopDiameter)
        {
            int mindia = minimumPulpwoodTopDiameter;
            Sortment sortment = new Sortment();
            // Yield rises toward 1 as dgvub grows past mindia; with dgvub 20 and mindia 6 it is 1
            // - 0.86/14 = 0.939. At dgvub equal to mindia this divides by zero (negative
            // infinity, floored at 0 below), and below it the yield goes past 1.
            double roundwoodyield = 1 - 0.86 / (dgvub - mindia);
            // Caps the share at 0.98 so a large diameter never reports the whole volume as
            // roundwood.
            if (roundwoodyield > 0.98) roundwoodyield = 0.98;
            if (roundwoodyield < 0) roundwoodyield = 0;
            // Only Roundwood is written; Pulpwood and Timber stay 0.
            sortment.Roundwood = roundwoodyield;
            return sortment;
        }

        /// <summary>
        /// Monsu
        /// </summary>
        public static Sortment GFALL(double dgvub, int minimumPulpwoodTopDiameter)
        {
            int mindia = minimumPulpwoodTopDiameter;
            Sortment sortment = new Sortment();
            // Same form as G3M with a smaller constant, so the yield nears the 0.98 cap sooner;
            // with dgvub 20 and mindia 6 it is 1 - 0.31/14 = 0.978.
            double roundwoodyield = 1 - 0.31 / (dgvub - mindia);
            if (roundwoodyield > 0.98) roundwoodyield = 0.98;
            if (roundwoodyield < 0) roundwoodyield = 0;
            sortment.Roundwood = roundwoodyield;
            return sortment;
        }

        /// <summary>
        /// Tukin määrä harvennuksessa tukkirajalla 50cm
        /// Kuusi dgv 14-30
        /// </summary>
        public static Sortment Timber(double dgvub, int minimumSawtimberTopDiameter)
        {
            int mindia = minimumSawtimberTopDiameter;
            Sortment sortment = new Sortment();

            // With mindia 15 and dgvub 25: 0.86 - 0.36 + 0.225 - 0.015 = 0.71. There is no clamp,
            // so a small dgvub against a large mindia gives a negative share.
            double timber = 0.86 - 0.6 * mindia / dgvub + 0.009 * dgvub - 0.001 * mindia;

            sortment.Timber = timber;
            return sortment;
        }

        /// <summary>
        /// p.15, Repola 2012
        /// </summary>
        public static double BarkD(string dominantTree,double dgvpb)
        {
            double g0, g1;
            // Any name other than "Spruce" takes the pine constants, so birch and unknown names
            // get a fixed 0.13.
            if (dominantTree == "Pine")
            {
                g0 = 0.13;
                g1 = 0.00;
            }
            else
                if (dominantTree == "Spruce")
            {
                g0 = 0.05;
                g1 = 0.50;
            }
            else
            {
                g0 = 0.13;
                g1 = 0.00;
            }
            // For spruce with dgvpb 0.2 this gives 0.05 + 0.1 = 0.15; for pine it is always 0.13,
            // whatever the diameter.
            double bark = g0 + g1 * dgvpb;
            return bark;
        }
    }
}
