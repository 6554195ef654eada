/*
 * Declares two handler signatures that receive a sender and a float time step.
 */
namespace LanroRen
{
    public delegate void SimulationSteppedHandler(object sender, float deltaTime);
    public delegate void ConnectionSteppedHandler(object sender, float deltaTime);
}
