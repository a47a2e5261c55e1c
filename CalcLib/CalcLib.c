/*
 * CalcLib: the flight simulation behind RocketSketch's calculator.
 *
 * The caller clears the library, sets the values, the stages and their motors, calculates, then
 * reads the samples. Units: weights of stages in grams, areas in square millimetres, diameters in
 * millimetres, motor weights in kilograms, times in seconds, thrust and forces in newtons.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define LCL_API __declspec(dllexport)
#else
#define LCL_API
#endif

#define LCL_PI 3.14159265358979323846

/* Keeps a flight that never lands finite. */
#define MAX_SAMPLES 1000000
#define FIRST_CAPACITY 4096

enum { VALUE_CW, VALUE_AIR_DENSITY, VALUE_GRAVITY, VALUE_RESOLUTION, VALUE_RAMP_HEIGHT, VALUE_RAMP_FORCE, NUM_VALUES };

enum { RESULT_TIME, RESULT_HEIGHT, RESULT_SPEED, RESULT_ACCELERATION, RESULT_THRUST, RESULT_FORCE, NUM_RESULTS };

typedef struct
{
    int stage;
    int count;
    double body_weight;
    double propellant_weight;
    int num_points;
    double *thrust;
    double *time;
    /* impulse[i]: the impulse delivered from ignition up to time[i]. */
    double *impulse;
} Motor;

typedef struct
{
    double weight;
    double area;
    double diameter;
    double delay;
    double start_burn;
    double end_burn;
} Stage;

static double values[NUM_VALUES];
static Stage *stages;
static int num_stages;
static Motor *motors;
static int num_motors;
static double *results[NUM_RESULTS];
static int num_results;
static int capacity;

static void clear_results(void)
{
    int i;
    for (i = 0; i < NUM_RESULTS; i++)
    {
        free(results[i]);
        results[i] = NULL;
    }
    num_results = 0;
    capacity = 0;
}

/* The stage of that index, adding empty stages up to it. */
static Stage *stage_at(int index)
{
    if (index >= num_stages)
    {
        stages = realloc(stages, (index + 1) * sizeof(Stage));
        memset(stages + num_stages, 0, (index + 1 - num_stages) * sizeof(Stage));
        num_stages = index + 1;
    }
    return &stages[index];
}

LCL_API void lcl_Clear(void)
{
    int i;
    for (i = 0; i < num_motors; i++)
    {
        free(motors[i].thrust);
        free(motors[i].time);
        free(motors[i].impulse);
    }
    free(motors);
    motors = NULL;
    num_motors = 0;
    free(stages);
    stages = NULL;
    num_stages = 0;
    memset(values, 0, sizeof(values));
    clear_results();
}

LCL_API void lcl_SetValue(int value_type, double value)
{
    if (value_type >= 0 && value_type < NUM_VALUES)
        values[value_type] = value;
}

LCL_API void lcl_SetStageData(int stage, double weight, double area, double diameter, double delay)
{
    Stage *s = stage_at(stage);
    s->weight = weight;
    s->area = area;
    s->diameter = diameter;
    s->delay = delay;
}

LCL_API void lcl_AddMotorData(int i_stage, int count, double body_weight, double propellant_weight,
                              int num_curve_points, const double *thrust_values, const double *times)
{
    Motor *m;
    int i;

    stage_at(i_stage);
    motors = realloc(motors, (num_motors + 1) * sizeof(Motor));
    m = &motors[num_motors++];
    m->stage = i_stage;
    m->count = count;
    m->body_weight = body_weight;
    m->propellant_weight = propellant_weight;
    m->num_points = num_curve_points;
    m->thrust = malloc(num_curve_points * sizeof(double));
    m->time = malloc(num_curve_points * sizeof(double));
    m->impulse = malloc(num_curve_points * sizeof(double));
    memcpy(m->thrust, thrust_values, num_curve_points * sizeof(double));
    memcpy(m->time, times, num_curve_points * sizeof(double));

    /* The curve rises linearly from zero at ignition to its first point. */
    for (i = 0; i < num_curve_points; i++)
    {
        double t0 = i == 0 ? 0 : m->time[i - 1];
        double f0 = i == 0 ? 0 : m->thrust[i - 1];
        m->impulse[i] = (i == 0 ? 0 : m->impulse[i - 1]) + (m->time[i] - t0) * (f0 + m->thrust[i]) / 2;
    }
}

static double burn_time(const Motor *m)
{
    return m->num_points > 0 ? m->time[m->num_points - 1] : 0;
}

/* Thrust of one motor at time tau after its ignition, and the impulse it has delivered by then. */
static double motor_thrust(const Motor *m, double tau, double *delivered)
{
    int i;
    double t0 = 0, f0 = 0, i0 = 0;

    *delivered = 0;
    if (tau < 0 || m->num_points == 0)
        return 0;
    for (i = 0; i < m->num_points; i++)
    {
        if (tau <= m->time[i])
        {
            double dt = m->time[i] - t0;
            double f = dt > 0 ? f0 + (m->thrust[i] - f0) * (tau - t0) / dt : m->thrust[i];
            *delivered = i0 + (tau - t0) * (f0 + f) / 2;
            return f;
        }
        t0 = m->time[i];
        f0 = m->thrust[i];
        i0 = m->impulse[i];
    }
    *delivered = i0;
    return 0;
}

/* Works out each stage's ignition and burnout from launch. */
static void schedule_stages(void)
{
    int k, i;
    for (k = 0; k < num_stages; k++)
    {
        double longest = 0;
        stages[k].start_burn = k == 0 ? 0 : stages[k - 1].end_burn + stages[k].delay;
        for (i = 0; i < num_motors; i++)
            if (motors[i].stage == k && burn_time(&motors[i]) > longest)
                longest = burn_time(&motors[i]);
        stages[k].end_burn = stages[k].start_burn + longest;
    }
}

/* Mass in kilograms, thrust and largest cross-section in square metres of the stages from first
 * on, at time t. */
static void rocket_state(int first, double t, double *mass, double *thrust, double *area)
{
    int k, i;
    *mass = 0;
    *thrust = 0;
    *area = 0;
    for (k = first; k < num_stages; k++)
    {
        double a = stages[k].area > 0 ? stages[k].area : LCL_PI * stages[k].diameter * stages[k].diameter / 4;
        *mass += stages[k].weight * 0.001;
        if (a * 1e-6 > *area)
            *area = a * 1e-6;
    }
    for (i = 0; i < num_motors; i++)
    {
        const Motor *m = &motors[i];
        double delivered, total, left;
        if (m->stage < first)
            continue;
        *thrust += m->count * motor_thrust(m, t - stages[m->stage].start_burn, &delivered);
        total = m->num_points > 0 ? m->impulse[m->num_points - 1] : 0;
        left = total > 0 ? 1 - delivered / total : 1;
        *mass += m->count * (m->body_weight + m->propellant_weight * left);
    }
}

static void add_sample(const double sample[NUM_RESULTS])
{
    int i;
    if (num_results == capacity)
    {
        capacity = capacity == 0 ? FIRST_CAPACITY : 2 * capacity;
        for (i = 0; i < NUM_RESULTS; i++)
            results[i] = realloc(results[i], capacity * sizeof(double));
    }
    for (i = 0; i < NUM_RESULTS; i++)
        results[i][num_results] = sample[i];
    num_results++;
}

LCL_API int lcl_Calculate(void)
{
    double dt = values[VALUE_RESOLUTION];
    double g = values[VALUE_GRAVITY];
    double ramp_height = values[VALUE_RAMP_HEIGHT];
    double ramp_force = values[VALUE_RAMP_FORCE];
    double height = 0, speed = 0, last_burnout;
    int first = 0, n;

    clear_results();
    if (!(dt > 0) || num_stages == 0)
        return 1;

    schedule_stages();
    last_burnout = stages[num_stages - 1].end_burn;

    for (n = 0; n < MAX_SAMPLES; n++)
    {
        double t = n * dt, mass, thrust, area, force, acceleration, next_speed;
        double sample[NUM_RESULTS];

        /* A stage leaves the rocket when the next one ignites. */
        while (first < num_stages - 1 && t >= stages[first + 1].start_burn)
            first++;
        rocket_state(first, t, &mass, &thrust, &area);

        if (height <= 0 && speed <= 0 && thrust <= mass * g + ramp_force)
        {
            /* Resting on the ground. */
            speed = 0;
            force = 0;
            acceleration = 0;
        }
        else
        {
            double direction;
            force = thrust - mass * g - (speed > 0 ? 1 : -1) * 0.5 * values[VALUE_CW] * values[VALUE_AIR_DENSITY] * area * speed * speed;
            /* The ramp holds against the motion, or against the pull when the rocket stands still. */
            direction = speed != 0 ? speed : force;
            if (height < ramp_height && direction != 0)
                force -= direction > 0 ? ramp_force : -ramp_force;
            acceleration = force / mass;
        }

        sample[RESULT_TIME] = t;
        sample[RESULT_HEIGHT] = height;
        sample[RESULT_SPEED] = speed;
        sample[RESULT_ACCELERATION] = acceleration;
        sample[RESULT_THRUST] = thrust;
        sample[RESULT_FORCE] = force;
        add_sample(sample);

        if (t >= last_burnout && height <= 0 && speed <= 0)
            break;

        next_speed = speed + acceleration * dt;
        height += (speed + next_speed) / 2 * dt;
        speed = next_speed;
        if (height < 0)
        {
            /* Landed: the rocket never sinks below the ground. */
            height = 0;
            speed = 0;
        }
    }

    return 0;
}

LCL_API int lcl_NumResultValues(void)
{
    return num_results;
}

static void copy_results(int kind, double *buffer)
{
    if (num_results > 0)
        memcpy(buffer, results[kind], num_results * sizeof(double));
}

LCL_API void lcl_GetTimeValues(double *buffer) { copy_results(RESULT_TIME, buffer); }
LCL_API void lcl_GetHightValues(double *buffer) { copy_results(RESULT_HEIGHT, buffer); }
LCL_API void lcl_GetSpeedValues(double *buffer) { copy_results(RESULT_SPEED, buffer); }
LCL_API void lcl_GetAccelerationValues(double *buffer) { copy_results(RESULT_ACCELERATION, buffer); }
LCL_API void lcl_GetThrustValues(double *buffer) { copy_results(RESULT_THRUST, buffer); }
LCL_API void lcl_GetForceValues(double *buffer) { copy_results(RESULT_FORCE, buffer); }

LCL_API double lcl_StartBurnTime(int iStage)
{
    return iStage >= 0 && iStage < num_stages ? stages[iStage].start_burn : 0;
}

LCL_API double lcl_EndBurnTime(int iStage)
{
    return iStage >= 0 && iStage < num_stages ? stages[iStage].end_burn : 0;
}
