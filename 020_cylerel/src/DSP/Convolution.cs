using System.Diagnostics;

namespace cylerel.DSP
{
    //! \brief
    /*! \ingroup evriNiaAPI
     * \class Convolution
     * 
     * This ojbect manages the convolution of signals in the time and frequency spaces.
     */
    public class Convolution
    {
        #region Constructors
        private Convolution()
        {
        } 

        #endregion
        #region Public Functions 

        //! direct convolution
        public static float[] Convolve(float[] a, float[] b)
        {
            Debug.Assert(a != null);
            Debug.Assert(b != null);

            // Output length is a.Length + b.Length - 1, e.g. 3 and 4 samples give 6. Empty inputs
            // are not guarded: if both are empty the size is -1 and allocation throws.
            float[] c = new float[a.Length + b.Length - 1];
           
            // Swapping so that a is the shorter signal keeps the index bounds below valid.
            // Convolution is commutative, so the result is unchanged.
            if ( a.Length > b.Length )
            {
                float [] t = a;
                a = b;
                b = t;
            }
            for (int i = 0; i < c.Length; i++)
            {
	            c[i] = 0.0F;
	            
                // j ranges over the indices where both b[j] and a[i - j] exist. With a of length
                // 3, b of length 4 and i = 5, j runs from 3 to 3.
                int lower = 0;
	            if ( i > (a.Length - 1 ) )
                    lower = i - a.Length + 1;

                int upper = i;
	            if ( upper > (b.Length - 1) )
                    upper = b.Length - 1;

                for (int j = lower; j <= upper; j++)
	            {
	                //multiply add
		            c[i] += b[j] * a[i - j];
	            }
            }

            return c;
            
        }


        /// <summary>
        /// Overlap-add convolution. x is filtered in blocks of M = h.Length samples, and each
        /// block's tail overlaps the next block by L = M - 1 samples.
        /// </summary>
        public static float[] ConvolveUsingFFT( float [] h, float [] x)
        {
            Debug.Assert(h != null);
            Debug.Assert(x != null);

            float[] y = new float[h.Length + x.Length - 1];
            int M = h.Length;
            int L = M - 1;
            // A linear convolution of two M-point blocks needs 2M - 1 points. N is rounded up so
            // the FFT can be used, e.g. M = 5 gives 9 and then N = 16, with N2 = 8.
            int minNumDataPoints = ( 2 * M ) - 1;
            int N = (int) MathUtils.NextPowerOf2( minNumDataPoints );
            int N2 = (int) N >> 1;

            // zero pad h[] to length N
            MathUtils.ZeroPad( ref h, N );
            
            //FFT the whole thing
            Fourier.RealFFT( h, N2, TransformDirection.Forward );
            int i=0;
            // The forward transform of h is scaled by N once here, presumably to offset the
            // scaling of the backward transform, so that the products need no rescaling per block.
            for (; i<N; i++) h[i] *= N;

            float []w = new float[N];
            float []t = new float[L];

            // now with FFT'd h, filter successive M samples of x[]
            // ignore time reversal ;-)
            bool done = false;
            int sCnt = 0;
            int yP = 0;
            int xL = 0;
            while( !done )
            {
                // transform M points of x, putting result in N
                float []hx=new float[N];

                // A fresh zero-filled hx is allocated each pass, so a short final block is
                // zero-padded. The loop stops once a block holds fewer than M samples. If x.Length
                // is a multiple of M, one extra all-zero block is still processed.
                xL=0;
                while( (sCnt<x.Length) && (xL<M) ) hx[xL++]=x[sCnt++];
                if( xL!=M ) done = true; // no more data from x
                
                // do the transform
                Fourier.RealFFT( hx, N2, TransformDirection.Forward );

                // multiply transforms
                cmult( w, h, hx, N ); 
                
                // do IFFT
                Fourier.RealFFT( w, N2, TransformDirection.Backwards );
                
                // Add first L points of w[] to last L of t[]
                i=0;
                // This overlap-add step adds the previous block's tail into the head of the
                // current block before the head is emitted.
                for(;i<L;i++) w[i] += t[i];

                // save the last L points of w for add next loop
                for( i=0 ; i<L ; i++ )
                    t[i] = w[ M + i ];
                
                // send the first xL points of w[] to the output y[].
                for( i=0 ; i<xL ; i++ )
                    y[yP++] = w[i];

            }

            // finally, send the L points of w[] following the last block to the output y[]
            for( i=0 ; i<L ; i++ )
                y[yP++] = w[ i + xL ];

            return y;
        }
        #endregion
        /// <summary>
        /// Multiplies two spectra in the packed real-FFT layout. Slots 0 and 1 hold two purely real
        /// values, and every following pair is a (re, im) complex value. N must be even.
        /// </summary>
        private static void cmult( float[] c, float[] a, float[] b, int N )
        {
            c[0]  = a[0] * b[0];
            c[1]  = a[1] * b[1];
            for( int i=2; i<N; i +=2)
            {
                int j=i+1;
                c[i]  = a[i] * b[i] - a[j] * b[j];
                c[j]  = a[i] * b[j] + a[j] * b[i];
            }
        }
    }
}
