/*
 * Evaluates and inverts the normal distribution with rational approximations, and draws a random
 * double. NormalDistribution standardizes x and picks one of three approximation ranges by the
 * size of the standardized value. NormInv maps a probability to a standard-normal value, and its
 * overload rescales that value by mean and sigma. InverseNormalDistribution searches for the
 * probability whose NormInv result reaches a given value. GetRandom stands alone.
 */
using System;
using System.Security.Cryptography;
using System.Text;


/// <summary>
/// 정규분포 신뢰도 구간
/// </summary>
public static class NormalDistributionConfidenceCalculator
{
    /// <summary>
    /// 정규분포 역함수
    /// </summary>
    /// <param name="probability">확률</param>
    /// <param name="min">최소</param>
    /// <param name="max">최대</param>
    public static double InverseNormalDistribution(double probability , double min , double max)
    {
        double val = 0;
        double oldval = 0;
        double preval = 1.0;
        // The search narrows the range [0, 1] by halving it until its width is at most 0.001,
        // which takes ten iterations because 2^-10 ≈ 0.00098. The last midpoint is returned, and
        // NormInv is assumed to rise with its argument.
        double pass = Math.Pow(10 , -3);
        
        while ((preval - oldval) > pass)
        {
            val = (oldval + preval) / 2.0;
            if (NormInv(val) > probability)
            {
                preval = val;
            }
            else
            {
                oldval = val;
            } // end if
        } // end while
        
        // The result is rescaled into [min, max] only when max is positive and min is
        // non-negative. For example, 0.5 with min 10 and max 20 becomes 15. Otherwise the value in
        // [0, 1] is returned unchanged.
        if (max > 0 && min >= 0)
            val = val * (max - min) + min;
                
        return val;
    }

	public static double NormalDistribution(double x, double mean, double sigma)
	{
		// This is the standardized value z, and sigma must be nonzero. The branches below choose
		// their formula by |z|, but z keeps its sign where the upper or lower side matters.
		double dbValue = (x - mean) / sigma;//매개변수 값

		double up = dbValue;

		double down2 = Math.Abs(up);
        
		double[] dA1 = {2.2352520354606837, 161.02823106855587, 1067.6894854603709, 18154.98125334356, 0.06568233791820745};
		double[] dA2 = {47.202581904688245, 976.0985517377767, 10260.932208618979, 45507.78933502673};
		double[] dA3 = {0.39894151208813466, 8.883149794388377, 93.50665613217785, 597.2702763948002, 2494.5375852903726, 6848.190450536283, 11602.65143764735, 9842.714838383978, 1.0765576773720192E-8};
		double[] dA4 = {22.266688044328117, 235.387901782625, 1519.3775994075547, 6485.558298266761, 18615.571640885097, 34900.95272114598, 38912.00328609327, 19685.429676859992};
		double[] dA5 = {0.215898534057957, 0.12740116116024736, 0.022235277870649807, 0.0014216191932278934, 2.9112874951168793E-5, 0.023073441764940174};
		double[] dA6 = {1.284260096144911, 0.4682382124808651, 0.06598813786892856, 0.0037823963320275824, 7.297515550839662E-5};
		double dA7;

		// For small |z| the result is 0.5 plus z times a ratio of polynomials in z², so z = 0
		// gives exactly 0.5.
		if(down2 <= 0.66291)	//1
		{
			dA7 = 0;
			// A |z| at or below double.Epsilon is treated as zero, which leaves the squared term
			// at 0.
			if(down2 > double.Epsilon)
			{
				dA7 = up * up;
			}
			double down4 = dA1[4] * dA7;
			double down5 = dA7;
			for(int i = 0; i < 3; i++)
			{
				down4 = (down4 + dA1[i]) * dA7;
				down5 = (down5 + dA2[i]) * dA7;
			}
			
			double down6 = up * (down4 + dA1[3] ) / (down5 + dA2[3]);
			up = down6;
			
			double down7 = 0.5 + up;
			up = down7;
			
		}else
		if(down2 <= 5.656854248)	//2
		{
			double down4 = dA3[8] * down2;
			double down5 = down2;
			for(int i = 0; i < 7; i++)
			{
				down4 = (down4 + dA3[i]) * down2;
				down5 = (down5 + dA4[i]) * down2;
			}
			double up1 = (down4 + dA3[7]) / (down5 + dA4[7]);
			// Rounding |z| down to a multiple of 1/1.6 splits exp(-z²/2) into two factors whose
			// exponents add back to z². For example, |z| = 1.0 gives 0.625, with 0.390625 +
			// 0.609375 = 1.0.
			double down6 = System.Math.Floor(down2 * 1.6) / 1.6;
			
			up = (down2 - down6) * (down2 + down6);
			
			up1 = System.Math.Exp(-(down6 * down6 * 0.5)) * System.Math.Exp(-(up * 0.5)) * up1;
			
			double down7 = 1.0 - up1;
			up = down7;
			
			// The computed value is a tail. For positive z the complement 1 - tail is returned,
			// and for negative z the tail itself.
			if(dbValue > 0)
			{
				up1 = up;
			}
			up = up1;
			
		}else
			{
		
				double down3 = 1.0 / (up * up);
				double down4 = dA5[5] * down3;
				double down5 = down3;
				for(int i = 0; i < 4; i++)
				{
					down4 = (down4 + dA5[i]) * down3;
					down5 = (down5 + dA6[i]) * down3;
				}
				double down6 = down3 * (down4 + dA5[4]) / (down5 + dA6[4]);
				up = down6;
				
				double down7 = (0.3989422804014327 - down6) / down2;
				up = down7;
				
				double down8 = System.Math.Floor(dbValue * 1.6) / 1.6;
				up = (dbValue - down8) * (dbValue + down8);
				
				down7 = System.Math.Exp(-(down8 * down8 * 0.5)) * System.Math.Exp(-(up * 0.5)) * down7;
				
				double down9 = 1.0 - down7;
				up = down9;
				
				if(dbValue > 0)
				{
					down7 = up;
				}
				up = down7;
				
			}
		
		// Results below double.Epsilon are reported as 0.
		if(up < double.Epsilon)
		{
			up = 0;
		}
		
		return up;
	}
	
	
	
	public static double NormInv(double probability)
	{
		double val3 = 0;

		// Out-of-range inputs are clamped into the central range. So 0 or below yields the same
		// value as 0.02425, and the tail branches only run for probabilities strictly inside (0,
		// 1).
		if( probability <= 0 )	probability = 0.02425;
		if( probability >= 1)	probability = 0.97575;
		
		if(probability < 0.02425)
		{
			double val = System.Math.Sqrt(-2 * System.Math.Log(probability));
			val3 = (((((-0.00778489400243029*val + -0.322396458041136)*val + -2.40075827716184)*val + -2.54973253934373)*val + 4.37466414146497)*val + 2.93816398269878) /
				(((((0.00778469570904146*val + 0.32246712907004)*val + 2.445134137143)*val + 3.75440866190742)*val + 1.0));
		}else 
			if(probability <= 0.97575)
		{
			// The central branch is a ratio of polynomials in (p - 0.5)², multiplied by p - 0.5,
			// so p = 0.5 returns 0.
			double val = probability - 0.5;
			double val2 = val * val;
			val3 = (((((-39.6968302866538*val2 + 220.946098424521)*val2 + -275.928510446969)*val2 + 138.357751867269)*val2 + -30.6647980661472)*val2 + 2.50662827745924) * val /
						(((((-54.4760987982241*val2 + 161.585836858041)*val2 + -155.698979859887)*val2 + 66.8013118877197)*val2 + -13.2806815528857)*val2 + 1.0);
		}else 
			if(probability < 1)
		{
			double val = System.Math.Sqrt(-2 * System.Math.Log(1 - probability));
			val3 = -(((((-0.00778489400243029*val + -0.322396458041136)*val + -2.40075827716184)*val + -2.54973253934373)*val + 4.37466414146497)*val + 2.93816398269878) / 
						(((((0.00778469570904146*val + 0.32246712907004)*val + 2.445134137143)*val + 3.75440866190742)*val + 1.0));
		}
		
	  return val3;
	}

	public static double NormInv(double probability, double mean, double sigma)
	{
		double val = NormInv(probability);
		// The standard value is scaled and shifted. For example, p = 0.5 with mean 10 gives 10 for
		// any sigma.
		double val3 = sigma * val + mean;

		return val3;
	}
	
	public static double GetRandom()
	{
        byte[] aa = new byte[4];
        RNGCryptoServiceProvider rngServiceProvider = new RNGCryptoServiceProvider();
        rngServiceProvider.GetBytes(aa);
        // Each call seeds a new System.Random from 4 bytes taken from RNGCryptoServiceProvider and
        // returns its first NextDouble, which lies in [0, 1).
        Random rr = new Random(BitConverter.ToInt32(aa, 0));
        return rr.NextDouble();
	}
	
} // end class
